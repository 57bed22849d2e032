/*
 * Configures the query behind the SUB_PickMtrl to SUB_RETURNMTRL rule over subcontract picking
 * lines. The returnable base quantity is the actual picked quantity minus what has already been
 * selected for return. Filters on cancel state, document status and a fixed FBillType, plus a raw
 * SQL condition, narrow the lines.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class SUB_PickMtrl_SUB_RETURNMTRL : SourceQueryBase
{
    public override string SourceFormId => "SUB_PickMtrl";

    public override string TargetFormId => "SUB_RETURNMTRL";

    public override string RuleId => "SUB_Pick_Return";

    protected override string MaterialIdFieldName => "FMaterialId";

    protected override string BaseUnitIdFieldName => "FBaseUnitId";

    protected override string UnitIdFieldName => "FUnitID";

    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        // Lists the two keys that CalcBaseUnitQty indexes. Dropping one makes the lookup throw
        // KeyNotFoundException.
        return new List<string>
        {
            "FBaseActualQty","FBaseSelPrcdReturnQty"
        };
    }

  

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    { 
        // Returnable quantity equals actual quantity minus the quantity already selected for
        // return. For example, 50 - 20 = 30. No clamping is applied.
        return Convert.ToDecimal(record["FBaseActualQty"]) - Convert.ToDecimal(record["FBaseSelPrcdReturnQty"]);
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters()
    {
        return new List<QueryFilter>
        {
            //单据状态
            new("FCancelStatus", QueryType.Equals, "A", ""),
            new("FDocumentStatus", QueryType.Equals, "C", ""),
            new("FBillType", QueryType.Equals, "99b9dfb2715b47cfbf58ef1c53882ebe", "")
        };
    }

    protected override string GetAdditionalCustomerFilter()
    {
        // The quantity test uses non-base-unit fields, while CalcBaseUnitQty uses base-unit ones.
        // The subquery follows order, order entry, purchase row, material list and its entries
        // through to T_SUB_PICKMTRLDATA, and admits t1.FENTRYID only when a picking-data row links
        // back through FPPBOMENTRYID.
        return @"(FActualQty - FSelPrcdReturnQty) > 0  AND  t1.FENTRYID IN (SELECT V5.FENTRYID FROM T_SUB_REQORDER V0 INNER JOIN T_SUB_REQORDERENTRY V1 ON V0.FID = V1.FID
                                            LEFT JOIN T_SUB_REQORDERENTRY_A V2 ON V1. FENTRYID = V2.FENTRYID AND V1.FID = V2.FID 
                                            LEFT JOIN T_SUB_PPBOM V3 ON V2.FENTRYID = V3.FSUBREQENTRYID
                                            INNER JOIN T_SUB_PPBOMENTRY_Q V4 ON V3.FID = V4.FID
                                            INNER JOIN T_SUB_PICKMTRLDATA V5 ON V4.FENTRYID = V5.FPPBOMENTRYID WHERE 1 = 1
 AND V3.FSUBREQENTRYID = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND V0.FDOCUMENTSTATUS = 'C' AND V0.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V3.FDOCUMENTSTATUS = 'C' AND V1.FSTATUS IN ('3','5','4') 
)";
    }
}
