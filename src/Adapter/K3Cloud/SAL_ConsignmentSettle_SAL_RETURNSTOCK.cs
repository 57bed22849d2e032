/*
 * Maps SAL_ConsignmentSettle rows to SAL_RETURNSTOCK under rule ConsignmentSettle-ReturnStock. The
 * filters keep return-type settlement rows. CalcBaseUnitQty negates the settle quantity and
 * subtracts the already-joined return quantity, matching the SQL inequality.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 委托结算单->销售退货单
/// </summary>
public class SAL_ConsignmentSettle_SAL_RETURNSTOCK : SourceQueryBase
{
    public override string SourceFormId => "SAL_ConsignmentSettle";
    public override string TargetFormId => "SAL_RETURNSTOCK";
    public override string RuleId => "ConsignmentSettle-ReturnStock";

    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    protected override string UnitIdFieldName => "FUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseSettleQtyRow", "FBaseJoinReturnQtyRow"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Rows admitted by the SQL filter satisfy -settle > joined. For example, settle -20 with
        // joined 5 gives 20 - 5 = 15.
        var count = 0 - Convert.ToDecimal(record["FBaseSettleQtyRow"]) -
                    Convert.ToDecimal(record["FBaseJoinReturnQtyRow"]);
        return count;
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FCancelStatus", QueryType.Equals, "A"),
        new("FSettleTypeRow", QueryType.Equals, "RETURN")
    ];

    /// <summary>
    /// This is the same expression as the calculation, rearranged so the remainder must be
    /// positive.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "0 - FBaseSettleQtyRow > FBaseJoinReturnQtyRow ";
}
