/*
 * Configures the query behind the SUB_PPBOM to SUB_FEEDMTRL rule over subcontract material-list
 * lines, using the FMaterialID2, FBaseUnitID1 and FUnitID2 fields. No quantity fields are fetched
 * and the computed quantity is always zero. Line selection rests on the status filters and the raw
 * SQL condition.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class SUB_PPBOM_SUB_FEEDMTRL: SourceQueryBase
{
    public override string SourceFormId => "SUB_PPBOM";

    public override string TargetFormId => "SUB_FEEDMTRL";

    public override string RuleId => "SUB_PPBOM_FEED";

    protected override string MaterialIdFieldName => "FMaterialID2";
    
    
    protected override string BaseUnitIdFieldName => "FBaseUnitID1";

    protected override string UnitIdFieldName => "FUnitID2";
    
    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        // Returns an empty list because CalcBaseUnitQty reads nothing from the record.
        return [];
    }
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Returns zero for every line, whatever the record holds.
        return decimal.Zero;
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters()
    {
        return
        [
            //单据状态
            new("FDocumentStatus", QueryType.Equals, "C", ""),
            new("FMaterialType", QueryType.NotEquals, "2", "")
        ];
    }
    
    protected override string GetAdditionalCustomerFilter()
    {
        // 1=1 AND 且存在：T_SUB_REQORDER(委外订单头）关联 T_SUB_REQORDERENTRY(委外订单行表) + T_SUB_REQORDERENTRY_A(委外订单采购行表) 的条件：
        // V1.FENTRYID = FSUBREQENTRYID(委外订货单分录内码 = 所属委外订单分录内码)
        // V1.FPRODUCTTYPE = 1(产品类型=1为委外加工)
        // M.FDOCUMENTSTATUS = 'C'(单据状态=已审核)
        // M.FCANCELSTATUS='A'(作废状态=未作废)
        // V1.FISSUSPEND = '0'(行业务终止=否)
        // V1.FSTATUS IN ('3','5','4')(委外订单行状态=3,5,4)
        // V2.FPurOrderId > 0(V2.所属采购订单上游.单据ID大于0)
        // AND 在驳采子单据体.领料方式≠非配比非倒冲子材料 且 ≠末道非配比非倒冲子材料
        
        return @"1 = 1  AND  EXISTS (SELECT V1.FENTRYID FROM T_SUB_REQORDER M JOIN T_SUB_REQORDERENTRY V1 ON M.FID=V1.FID JOIN T_SUB_REQORDERENTRY_A V2 ON V1.FENTRYID = V2.FENTRYID  WHERE FSUBREQENTRYID = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND M.FDOCUMENTSTATUS = 'C' AND M.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V1.FSTATUS IN ('3','5','4') AND V2.FPurOrderId>0 ) AND FIssueType IN ('1','3')";
    }
}
