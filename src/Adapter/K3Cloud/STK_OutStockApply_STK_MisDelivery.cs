/*
 * Configures the query behind the STK_OutStockApply to STK_MisDelivery rule. It names the material
 * and unit fields, lists the base-quantity fields to fetch, and derives each line's remaining
 * base-unit quantity. Fixed status filters and a raw condition limit the result to lines that
 * still have quantity left.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class STK_OutStockApply_STK_MisDelivery : SourceQueryBase
{
    public override string SourceFormId => "STK_OutStockApply";

    public override string TargetFormId => "STK_MisDelivery";

    public override string RuleId => "STK_OutStockApplyToSTK_MisDelivery";

    protected override string MaterialIdFieldName => "FMaterialId";

    protected override string BaseUnitIdFieldName => "FBaseUnitId";

    protected override string UnitIdFieldName => "FUnitID";

    /// <summary>
    /// These keys must cover every field CalcBaseUnitQty indexes, because indexing a key absent
    /// from the record throws KeyNotFoundException.
    /// </summary>
    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        return new List<string>
        {
            "FBaseQty","FNormalJoinBaseQty","FReturnBaseQty"
        };
    }
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Remaining quantity is the base quantity minus the quantity already joined downstream,
        // plus the returned quantity. For example, 100 - 60 + 10 = 50. A null value converts to 0.
        return Convert.ToDecimal(record["FBaseQty"]) - Convert.ToDecimal(record["FNormalJoinBaseQty"]) + Convert.ToDecimal(record["FReturnBaseQty"]);
    }
    protected override List<QueryFilter> GetAdditionalQueryFilters()
    {
        return new List<QueryFilter>
        {
            //单据状态
            new("FDocumentStatus", QueryType.Equals, "C", ""),
            //关闭状态
            new("FCloseStatus", QueryType.Equals, "A", ""),
            //业务行关闭状态
            new("FBusinessEnd", QueryType.Equals, "A", ""),
            //业务关闭
            new("FBUSINESSCLOSED", QueryType.Equals, "A", "")
        };
    }
    protected override string GetAdditionalCustomerFilter()
    {
        // Repeats the CalcBaseUnitQty expression as a condition, so only lines with a positive
        // remainder match.
        return "FBaseQty - FNormalJoinBaseQty + FReturnBaseQty >0";
    }
}
