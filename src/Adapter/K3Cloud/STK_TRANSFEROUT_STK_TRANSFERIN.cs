/*
 * Configures the query behind the STK_TRANSFEROUT to STK_TRANSFERIN rule. Transfer-out lines are
 * filtered by status, cancel state, transfer business type and FIsGenForIOS. Each line's remaining
 * quantity is the base quantity not yet joined or written off as loss.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class STK_TRANSFEROUT_STK_TRANSFERIN : SourceQueryBase
{
    public override string SourceFormId => "STK_TRANSFEROUT";

    public override string TargetFormId => "STK_TRANSFERIN";

    public override string RuleId => "STK_TRANSFEROUT-STK_TRANSFERIN";

    protected override string MaterialIdFieldName => "FMaterialID";

    protected override string BaseUnitIdFieldName => "FBaseUnitID";

    protected override string UnitIdFieldName => "FUnitID";

    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        return new List<string>
        {
            "FBaseQty","FBASEJOINQTY","FBaseJoinLossQty"
        };
    }
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Subtracts both the joined quantity and the joined loss quantity. For example, 100 - 70 -
        // 5 = 25.
        return Convert.ToDecimal(record["FBaseQty"]) - Convert.ToDecimal(record["FBASEJOINQTY"]) - Convert.ToDecimal(record["FBaseJoinLossQty"]);
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters()
    {
        return new List<QueryFilter>
        {
            //单据状态
            new("FDocumentStatus", QueryType.Equals, "C", ""),
            new("FCancelStatus", QueryType.Equals, "A", ""),
            new("FTransferBizType", QueryType.Equals, "InnerOrgTransfer", "FTransferBizTypeGroup"),
            new("FTransferBizType", QueryType.Equals, "OverOrgTransfer", "FTransferBizTypeGroup"),
            new("FIsGenForIOS", QueryType.Equals, false)
        };
    }

    protected override string GetAdditionalCustomerFilter()
    {
        // Says the same thing as FBaseQty - FBASEJOINQTY - FBaseJoinLossQty > 0, so it matches
        // exactly the lines for which CalcBaseUnitQty is positive.
        return "FBaseQty >( FBASEJOINQTY  + FBaseJoinLossQty)";
    }
}
