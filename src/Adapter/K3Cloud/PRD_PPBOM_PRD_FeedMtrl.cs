/*
 * Maps PRD_PPBOM source rows to the PRD_FeedMtrl target under rule PRD_PPBOM2FEEDMTRL by
 * overriding the SourceQueryBase hooks. The material and unit field names point at PPBOM columns.
 * Two typed filters and a raw SQL condition decide which rows are offered.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 生产物料清单->投料单
/// </summary>
public class PRD_PPBOM_PRD_FeedMtrl : SourceQueryBase
{
    public override string SourceFormId => "PRD_PPBOM";
    public override string TargetFormId => "PRD_FeedMtrl";
    public override string RuleId => "PRD_PPBOM2FEEDMTRL";

    protected override string MaterialIdFieldName => "FMaterialID2";
    protected override string BaseUnitIdFieldName => "FBaseUnitID1";
    protected override string UnitIdFieldName => "FUnitID2";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() => [];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Returns zero for every record and reads nothing from record or extra, which matches the
        // empty extra-key list above.
        return 0;
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FMaterialType", QueryType.NotEquals, "2")
    ];

    /// <summary>
    /// The EXISTS subquery keeps a row only when its FMOEntryID matches a T_PRD_MOENTRY with
    /// FPRODUCTTYPE 1, FISSUSPEND '0' and T_PRD_MOENTRY_A FSTATUS 3, 4 or 5, on a T_PRD_MO with
    /// FDOCUMENTSTATUS 'C' and FCANCELSTATUS 'A'. FIssueType must also be 1 or 3.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "1 = 1  AND  EXISTS (SELECT V1.FENTRYID FROM T_PRD_MO M JOIN T_PRD_MOENTRY V1 ON M.FID=V1.FID JOIN T_PRD_MOENTRY_A V2 ON V1.FENTRYID = V2.FENTRYID  WHERE FMOEntryID = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND M.FDOCUMENTSTATUS = 'C' AND M.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V2.FSTATUS IN ('3','5','4') ) AND FIssueType IN ('1','3')";
}
