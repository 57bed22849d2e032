/*
 * Maps PRD_PPBOM rows to PRD_PickMtrl under rule PRD_PPBOM2PICKMTRL_NORMAL. It lists five
 * base-quantity fields, combines them into a remaining quantity clamped at zero, and narrows rows
 * with typed filters plus a SQL condition on the linked manufacturing order.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 生产物料清单->生产领料单（常规领料）
/// </summary>
public class PRD_PPBOM_PRD_PickMtrl : SourceQueryBase
{
    public override string SourceFormId => "PRD_PPBOM";
    public override string TargetFormId => "PRD_PickMtrl";
    public override string RuleId => "PRD_PPBOM2PICKMTRL_NORMAL";

    protected override string MaterialIdFieldName => "FMaterialID2";
    protected override string BaseUnitIdFieldName => "FBaseUnitID1";
    protected override string UnitIdFieldName => "FUnitID2";


    /// <summary>
    /// Each key read from record in CalcBaseUnitQty appears here. The Dictionary indexer throws
    /// KeyNotFoundException if one is absent.
    /// </summary>
    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseMustQty", "FBaseSelPickedQty", "FBaseGoodReturnQty", "FBaseIncDefectReturnQty", "FBaseReturnQty"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Remaining quantity is must minus selected-picked, plus good and defect returns, minus
        // return quantity. For example, 100 - 60 + 5 + 2 - 3 = 44.
        var count = Convert.ToDecimal(record["FBaseMustQty"]) - Convert.ToDecimal(record["FBaseSelPickedQty"]) +
                    Convert.ToDecimal(record["FBaseGoodReturnQty"]) +
                    Convert.ToDecimal(record["FBaseIncDefectReturnQty"]) -
                    Convert.ToDecimal(record["FBaseReturnQty"]);
        // Negative results become zero. For example, 10 - 20 + 0 + 0 - 0 = -10 yields 0.
        return count > 0 ? count : 0;
    }

    /// <summary>
    /// Both FIssueType entries carry the fourth argument "FIssueType", unlike the other four
    /// filters. Rows also need positive FUseRate and FMustQty.
    /// </summary>
    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FIssueType", QueryType.Equals, "1", "FIssueType"),
        new("FIssueType", QueryType.Equals, "3", "FIssueType"),
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FMaterialType", QueryType.NotEquals, "2"),
        new("FUseRate", QueryType.GreaterThan, 0),
        new("FMustQty", QueryType.GreaterThan, 0)
    ];

    /// <summary>
    /// The EXISTS clause requires the T_PRD_MO whose FID equals FMoId to have FISSUEMTRL other than
    /// '1'. The trailing arithmetic is a SQL-side positivity check over these return and pick
    /// quantity columns.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "(EXISTS (\r\n\t\tSELECT 1\r\n\t\tFROM T_PRD_MO TRM\r\n\t\tWHERE TRM.FID = FMoId \r\n\t              AND TRM.FISSUEMTRL != '1'\r\n\t\t)\r\n) \r\nAND (FBaseMustQty - FBaseSelPickedQty + FBaseGoodReturnQty + FBaseGoodReturnQty + FBaseIncDefectReturnQty - FBaseReturnQty) > 0";
}
