/*
 * Configures the query behind the SUB_PPBOM to SUB_RETURNMTRL rule over subcontract material-list
 * lines. The quantity for each line is taken directly from FBaseWipQty. Apart from a
 * document-status filter, line selection is done by a raw SQL condition tied to the line's entry
 * ID.
 */
namespace Lanvirex.Application.Adapter.K3Cloud;

public class SUB_PPBOM_SUB_RETURNMTRL : SourceQueryBase
{
    public override string SourceFormId => "SUB_PPBOM";

    public override string TargetFormId => "SUB_RETURNMTRL";

    public override string RuleId => "SUB_PPBOM2RETURNMTRL";

    protected override string MaterialIdFieldName => "FMaterialID2";

    protected override string BaseUnitIdFieldName => "FBaseUnitID1";

    protected override string UnitIdFieldName => "FUnitID2";

    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
    {
        return new List<string>
        {
            "FBaseWipQty"
        };
    }

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Passes FBaseWipQty through unchanged, with no clamping. A zero or negative value is
        // returned as is, and a null converts to 0.
        return Convert.ToDecimal(record["FBaseWipQty"]);
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters()
    {
        return new List<QueryFilter>
        {
            //单据状态
            new("FDocumentStatus", QueryType.Equals, "C", "")

        };
    }

    protected override string GetAdditionalCustomerFilter()
    {
        // Keeps a line only if its t1.FENTRYID appears among the T_SUB_PPBOMENTRY_Q entries
        // reached through an order header, order entry, order purchase row and material list. All
        // of these must pass the status and FPurOrderId > 0 checks. The final parentheses keep the
        // OR between issue type and FMATERIALTYPE '2' inside one AND term.
        return @"1 = 1  AND  t1.FENTRYID IN (SELECT V4.FENTRYID FROM T_SUB_REQORDER V0 INNER JOIN T_SUB_REQORDERENTRY V1 ON V0.FID = V1.FID
                                            LEFT JOIN T_SUB_REQORDERENTRY_A V2 ON V1. FENTRYID = V2.FENTRYID AND V1.FID = V2.FID 
                                            LEFT JOIN T_SUB_PPBOM V3 ON V2.FENTRYID = V3.FSUBREQENTRYID
                                            INNER JOIN T_SUB_PPBOMENTRY_Q V4 ON V3.FID = V4.FID 
 WHERE V3.FSUBREQENTRYID = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND V0.FDOCUMENTSTATUS = 'C' AND V0.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V3.FDOCUMENTSTATUS = 'C' AND V1.FSTATUS IN ('3','5','4') AND V2.FPurOrderId>0 
) AND ( FIssueType IN ('1','3')  OR FMATERIALTYPE = '2')"; 
    }
}
