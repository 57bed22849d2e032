/*
 * Maps PRD_PPBOM rows to STK_TransferDirect under rule PRD_PPBOM-STK_TransferDirect. The quantity
 * is base must minus base selected-transfer. Typed filters pick issue types 3 and 4, and SQL
 * compares the non-base counterparts.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 生产物料清单->直接调拨单
/// </summary>
public class PRD_PPBOM_STK_TransferDirect : SourceQueryBase
{
    public override string SourceFormId => "PRD_PPBOM";
    public override string TargetFormId => "STK_TransferDirect";
    public override string RuleId => "PRD_PPBOM-STK_TransferDirect";

    protected override string MaterialIdFieldName => "FMaterialID2";
    protected override string BaseUnitIdFieldName => "FBaseUnitID1";
    protected override string UnitIdFieldName => "FUnitID2";


    /// <summary>
    /// The second key is spelled exactly as the calculation reads it.
    /// Keep the two spellings in step if either is changed.
    /// </summary>
    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseMustQty", "FBaseSelTranslateQty"
    ];

    /// <summary>
    /// Unclamped difference, so 50 - 20 gives 30 and a row selected beyond its must quantity yields
    /// a negative value.
    /// </summary>
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache) =>
        Convert.ToDecimal(record["FBaseMustQty"]) - Convert.ToDecimal(record["FBaseSelTranslateQty"]);

    /// <summary>
    /// The FIssueType 3 and 4 entries share the fourth argument "FIssueType". Material type '2'
    /// rows are excluded.
    /// </summary>
    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FIssueType", QueryType.Equals, "3", "FIssueType"),
        new("FIssueType", QueryType.Equals, "4", "FIssueType"),
        new("FMaterialType", QueryType.NotEquals, "2")
    ];

    /// <summary>
    /// This compares the non-base must and selected-transfer quantities, while CalcBaseUnitQty
    /// subtracts their base-unit counterparts.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "FMustQty > FSelTranslateQty";
}
