/*
 * Maps PRD_PPBOM rows to PRD_ReturnMtrl under rule PRD_PPBOM2RETURNMTRL. The quantity offered is
 * the row's base work-in-process quantity floored at zero. The SQL condition restricts rows to
 * PPBOM entries tied to qualifying manufacturing orders.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 生产物料清单->生产退料单
/// </summary>
public class PRD_PPBOM_PRD_ReturnMtrl : SourceQueryBase
{
    public override string SourceFormId => "PRD_PPBOM";
    public override string TargetFormId => "PRD_ReturnMtrl";
    public override string RuleId => "PRD_PPBOM2RETURNMTRL";

    protected override string MaterialIdFieldName => "FMaterialID2";
    protected override string BaseUnitIdFieldName => "FBaseUnitID1";
    protected override string UnitIdFieldName => "FUnitID2";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseWipQty"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // FBaseWipQty is used when positive and zero otherwise. For example, 12.5 gives 12.5 and
        // -3 gives 0.
        return Convert.ToDecimal(record["FBaseWipQty"]) > 0 ? Convert.ToDecimal(record["FBaseWipQty"]) : 0;
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C")
    ];

    /// <summary>
    /// Keeps t1.FENTRYID values found in T_PRD_PPBOMENTRY_Q whose PPBOM has status 'C' and links to
    /// an MO entry with FPRODUCTTYPE 1, FISSUSPEND '0' and FSTATUS 3, 4 or 5, under an MO with 'C'
    /// and 'A' statuses. The OR admits issue types 1 and 3 as well as material type '2'.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "1 = 1  AND  t1.FENTRYID IN (SELECT V4.FENTRYID FROM T_PRD_MO V0 INNER JOIN T_PRD_MOENTRY V1 ON V0.FID = V1.FID\r\n                                            LEFT JOIN T_PRD_MOENTRY_A V2 ON V1. FENTRYID = V2.FENTRYID AND V1.FID = V2.FID \r\n                                            LEFT JOIN T_PRD_PPBOM V3 ON V2.FENTRYID = V3.FMOENTRYID\r\n                                            INNER JOIN T_PRD_PPBOMENTRY_Q V4 ON V3.FID = V4.FID \r\n WHERE 1 = 1 AND V3.FMOEntryID = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND V0.FDOCUMENTSTATUS = 'C' AND V0.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V3.FDOCUMENTSTATUS = 'C' AND V2.FSTATUS IN ('3','5','4') \r\n) AND ( FIssueType IN ('1','3')  OR FMATERIALTYPE = '2')";

}
