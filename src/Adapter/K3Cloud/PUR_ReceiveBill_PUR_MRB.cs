/*
 * Maps PUR_ReceiveBill rows to PUR_MRB under rule PUR_ReceiveBill-PUR_MRB. CalcBaseUnitQty picks
 * one of three formulas by inspection flag and business type. The SQL condition requires remaining
 * stock-in capacity and either refusable quantity, no inspection, or emergency release B.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 采购收料通知单->采购退料单
/// </summary>
public class PUR_ReceiveBill_PUR_MRB : SourceQueryBase
{
    public override string SourceFormId => "PUR_ReceiveBill";
    public override string TargetFormId => "PUR_MRB";
    public override string RuleId => "PUR_ReceiveBill-PUR_MRB";

    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    protected override string UnitIdFieldName => "FStockUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FStockBaseQty", "FSTOCKJOINBASEQTY", "FRETURNSTKJNBASTQTY", "FBusinessType", "FCardJoinBaseQty",
        "FCheckInComing", "FRefuseBaseQty"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // With the inspection flag set, the result is refused base quantity minus return-joined
        // quantity, and the stock quantities are ignored.
        if (Convert.ToBoolean(record["FCheckInComing"]))
            return Convert.ToDecimal(record["FRefuseBaseQty"]) - Convert.ToDecimal(record["FRETURNSTKJNBASTQTY"]);

        // A null FBusinessType counts as empty. Other than ZCCG, the result is stock -
        // stock-joined - return-joined, e.g. 100 - 30 - 10 = 60. For ZCCG the larger of
        // stock-joined and card-joined is subtracted, e.g. 100 - 10 - max(30, 45) = 45.
        return !(record["FBusinessType"]?.ToString() ?? "").Equals("ZCCG")
            ? Convert.ToDecimal(record["FStockBaseQty"]) - Convert.ToDecimal(record["FSTOCKJOINBASEQTY"]) -
              Convert.ToDecimal(record["FRETURNSTKJNBASTQTY"])
            : Convert.ToDecimal(record["FStockBaseQty"]) - Convert.ToDecimal(record["FRETURNSTKJNBASTQTY"]) -
              Math.Max(Convert.ToDecimal(record["FSTOCKJOINBASEQTY"]), Convert.ToDecimal(record["FCardJoinBaseQty"]));
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C")
    ];

    /// <summary>
    /// The first clause needs stock-in maximum to exceed in-stock-joined plus return-joined in
    /// magnitude. The second admits rows with positive refusable quantity, FCheckInComing '0', or
    /// FEmergencyRelease 'B'.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "(abs(FBaseStockInMaxQty) -abs(FInStockJoinBaseQty) -abs(FReturnJoinBaseQty) >0)     \t\r\n\t\tAnd ( (FRefuseBaseQty +FJYSUPSAMDANQTY- FReturnJoinBaseQty -FRefuseJoinBaseQty > 0) OR FCheckInComing = '0'  Or FEmergencyRelease = 'B' )  ";
}
