/*
 * Configures the query behind the STK_TRANSFERAPPLY to STK_TRANSFEROUT rule. Transfer application
 * lines are filtered by status, and each line's remaining base quantity is computed from five
 * base-quantity fields. The same arithmetic is repeated as a raw condition so that fully consumed
 * lines are excluded.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class STK_TRANSFERAPPLY_STK_TRANSFEROUT : SourceQueryBase
{
    public override string SourceFormId => "STK_TRANSFERAPPLY";

    public override string TargetFormId => "STK_TRANSFEROUT";

    public override string RuleId => "STK_TRANSFERAPPLY-STK_TRANSFEROUT";

    protected override string MaterialIdFieldName => "FMATERIALID";

    protected override string BaseUnitIdFieldName => "FBaseUnitID";

    protected override string UnitIdFieldName => "FUNITID";

    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        // Each key here is read by CalcBaseUnitQty. Adding a term to the formula without listing
        // its key here makes the record lookup throw.
        return new List<string>
        {
          "FBASEQTY","FNOTransOutReBaseQty","FRETransInBaseQty","FNOTransInLoBaseQty","FRETransInLoBaseQty"
        };
    }
 
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Starts from the applied base quantity, subtracts the out-transferred amount and adds the
        // three return and loss amounts. For example, 100 - 40 + 5 + 3 + 2 = 70.
        return Convert.ToDecimal(record["FBASEQTY"]) - Convert.ToDecimal(record["FNOTransOutReBaseQty"]) + Convert.ToDecimal(record["FRETransInBaseQty"]) + Convert.ToDecimal(record["FNOTransInLoBaseQty"]) + Convert.ToDecimal(record["FRETransInLoBaseQty"]);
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
            new("FBusinessClose", QueryType.Equals, "A", "")
        };
    }

    protected override string GetAdditionalCustomerFilter()
    {
        // Contains the same five terms as CalcBaseUnitQty, only in a different order, so the
        // condition and the computed quantity agree on which lines are positive.
        return " FBASEQTY  -  FNOTransOutReBaseQty + FNOTransInLoBaseQty +  FRETransInBaseQty + FRETransInLoBaseQty > 0";
    }
}
