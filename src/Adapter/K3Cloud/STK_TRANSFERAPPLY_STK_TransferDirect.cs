/*
 * Configures the query behind the STK_TRANSFERAPPLY to STK_TransferDirect rule. It shares its
 * source form, field names and status filters with the transfer-out variant. The
 * remaining-quantity formula differs: it uses four base-quantity fields and adds
 * FRETransOutBaseQty instead of the two transfer-in return terms.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class STK_TRANSFERAPPLY_STK_TransferDirect : SourceQueryBase
{
    public override string SourceFormId => "STK_TRANSFERAPPLY";

    public override string TargetFormId => "STK_TransferDirect";

    public override string RuleId => "StkTransferApply-StkTransferDirect";

    protected override string MaterialIdFieldName => "FMATERIALID";

    protected override string BaseUnitIdFieldName => "FBaseUnitID";

    protected override string UnitIdFieldName => "FUNITID";

    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        // Every key listed here is indexed by CalcBaseUnitQty. Keep the list and the formula in
        // step, or the lookup throws KeyNotFoundException.
        return new List<string>
        {
          "FBASEQTY","FNOTransOutReBaseQty","FRETransOutBaseQty","FNOTransInLoBaseQty"
        };
    }

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
         
        // Computes base quantity minus out-transferred quantity, plus out-return and in-loss
        // quantities. For example, 100 - 30 + 10 + 0 = 80.
        return Convert.ToDecimal(record["FBASEQTY"]) - Convert.ToDecimal(record["FNOTransOutReBaseQty"]) + Convert.ToDecimal(record["FRETransOutBaseQty"]) + Convert.ToDecimal(record["FNOTransInLoBaseQty"]);
    }
    /// <summary>
    /// 获取额外的查询过滤器
    /// </summary>
    /// <returns></returns>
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
        // Mirrors CalcBaseUnitQty term for term, so matched lines are those whose computed
        // remainder is above zero.
        return " FBASEQTY  -  FNOTransOutReBaseQty  +  FRETransOutBaseQty  +  FNOTransInLoBaseQty >0";
    }
}
