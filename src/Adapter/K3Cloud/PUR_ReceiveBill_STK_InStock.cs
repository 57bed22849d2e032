/*
 * Maps PUR_ReceiveBill rows to STK_InStock under rule PUR_ReceiveBill-STK_InStock. CalcBaseUnitQty
 * switches formula on the inspection flag. Filters require document status C, entry status A, and
 * remaining stock-in capacity with some open quantity, no inspection, or emergency release.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 采购收料通知单->采购入库单
/// </summary>
public class PUR_ReceiveBill_STK_InStock : SourceQueryBase
{
    public override string SourceFormId => "PUR_ReceiveBill";
    public override string TargetFormId => "STK_InStock";
    public override string RuleId => "PUR_ReceiveBill-STK_InStock";

    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    protected override string UnitIdFieldName => "FStockUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FStockBaseQty", "FSTOCKJOINBASEQTY", "FRETURNSTKJNBASTQTY", "FCheckInComing", "FReceiveBaseQty"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // With inspection flagged, the result is received base minus stock-joined. For example, 60
        // - 20 = 40, with return-joined ignored.
        if (Convert.ToBoolean(record["FCheckInComing"]))
            return Convert.ToDecimal(record["FReceiveBaseQty"]) - Convert.ToDecimal(record["FSTOCKJOINBASEQTY"]);

        // Without inspection, the result is stock base minus stock-joined minus return-joined. For
        // example, 100 - 30 - 10 = 60.
        return Convert.ToDecimal(record["FStockBaseQty"]) - Convert.ToDecimal(record["FSTOCKJOINBASEQTY"]) -
               Convert.ToDecimal(record["FRETURNSTKJNBASTQTY"]);
    }

    /// <summary>
    /// FENTRYSTATUS A applies to the entry, in addition to the header document status.
    /// </summary>
    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FENTRYSTATUS", QueryType.Equals, "A")
    ];

    /// <summary>
    /// The OR group passes if any of the receive, process-scrap, material-scrap,
    /// consignment-receive or refuse remainders is positive, or if the row is uninspected or
    /// released with 'B'.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "abs(FBaseStockInMaxQty) -   abs(FInStockJoinBaseQty)  -  abs(FReturnJoinBaseQty) >0 And ( (FReceiveBaseQty - FInStockJoinBaseQty  > 0 Or FProcScrapQty - FProcScrapJoinQty > 0 Or FMtrlScrapQty - FMtrlScrapJoinQty > 0 Or FCsnReceiveQty - FCsnReceiveJoinQty > 0 Or FRefuseQty - FRefuseJoinQty - FReturnJoinQty > 0) OR FCheckInComing = '0'  Or FEmergencyRelease = 'B' )    ";
}
