namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// Configures the query behind the SUB_PPBOM to SUB_PickMtrl rule over the same subcontract
/// material-list lines as the feed and return variants. It fetches five base-quantity fields and
/// computes a remaining pick quantity that never goes below zero. Typed filters and a raw SQL
/// condition restrict which lines qualify.
/// </summary>
public class SUB_PPBOM_SUB_PickMtrl: SourceQueryBase
{
    public override string SourceFormId => "SUB_PPBOM";

    public override string TargetFormId => "SUB_PickMtrl";

    public override string RuleId => "SUB_PPBOM_Pick";

    protected override string MaterialIdFieldName => "FMaterialID2";
    
    
    protected override string BaseUnitIdFieldName => "FBaseUnitID1";

    protected override string UnitIdFieldName => "FUnitID2";
    
    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        // These five keys are exactly the fields CalcBaseUnitQty indexes, and the list must grow
        // with the formula.
        return
        [
            "FBaseMustQty","FBaseSelPickedQty","FBaseGoodReturnQty","FBaseIncDefectReturnQty","FBaseReturnQty"
        ];
    }
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
       // Must-issue quantity minus picked quantity, plus good and defect return quantities, minus
       // return quantity. For example, 100 - 80 + 5 + 0 - 30 = -5.
       var nplusQty = Convert.ToDecimal(record["FBaseMustQty"]) - Convert.ToDecimal(record["FBaseSelPickedQty"]) + Convert.ToDecimal(record["FBaseGoodReturnQty"]) +
                 Convert.ToDecimal(record["FBaseIncDefectReturnQty"])-
                 Convert.ToDecimal(record["FBaseReturnQty"]);
        // A negative result, such as the -5 above, is reported as 0, so callers never see a
        // negative quantity.
        return nplusQty>0? nplusQty: decimal.Zero;
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters()
    {
        return
        [
            //单据状态
            new("FIssueType", QueryType.Equals, "1", "FIssueType"),
            new("FIssueType", QueryType.Equals, "3", "FIssueType"),
            new("FDocumentStatus", QueryType.Equals, "C", ""),
            new("FMaterialType", QueryType.NotEquals, "2", ""),
            new("FUseRate", QueryType.NotEquals, 0, ""),
            new ("FMustQty",QueryType.GreaterThan,0,"")
        ];
    }
    
    protected override string GetAdditionalCustomerFilter()
    {
        // 1=1 AND 且存在：T_SUB_REQORDER(委外订单头）关联 T_SUB_REQORDERENTRY(委外订单行表) + T_SUB_REQORDERENTRY_A(委外订单采购行表) 的条件：
        // V1.FENTRYID = FSubReqEntryId(委外订货单分录内码 = 所属委外订单分录内码)
        // V1.FPRODUCTTYPE = 1(产品类型=1为委外加工)
        // M.FDOCUMENTSTATUS = 'C'(单据状态=已审核)
        // M.FCANCELSTATUS='A'(作废状态=未作废)
        // V1.FISSUSPEND = '0'(行业务终止=否)
        // V1.FSTATUS IN ('3','5','4')(委外订单行状态=管控中/执行中/已完结)
        // V2.FPurOrderId > 0(V2.所属采购订单上游.单据ID大于0)
        // AND 在驳采子单据体.领料方式≠非配比非倒冲子材料 且 ≠末道非配比非倒冲子材料
        
        return @"1 = 1  AND  EXISTS (SELECT V1.FENTRYID FROM T_SUB_REQORDER M JOIN T_SUB_REQORDERENTRY V1 ON M.FID=V1.FID JOIN T_SUB_REQORDERENTRY_A V2 ON V1.FENTRYID = V2.FENTRYID  WHERE FSubReqEntryId = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND M.FDOCUMENTSTATUS = 'C' AND M.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V1.FSTATUS IN ('3','5','4') AND V2.FPurOrderId>0 ) AND   (FMustQty - FSelPickedQty + FGoodReturnQty  +  FINCDefectReturnQty) > 0";
    }
}
