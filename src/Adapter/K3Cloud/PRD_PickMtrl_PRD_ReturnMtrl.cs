/*
 * Maps PRD_PickMtrl rows to PRD_ReturnMtrl under rule PRD_PICKMTRL2RETURNMTRL. The returnable base
 * quantity is actual picked minus already-selected return. Filters require a given bill type and a
 * chain of manufacturing-order conditions reaching the pick entry.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 生产领料单->生产退料单
/// </summary>
public class PRD_PickMtrl_PRD_ReturnMtrl : SourceQueryBase
{
    public override string SourceFormId => "PRD_PickMtrl";
    public override string TargetFormId => "PRD_ReturnMtrl";
    public override string RuleId => "PRD_PICKMTRL2RETURNMTRL";

    /// <summary>
    /// These names follow the pick-material form (FMaterialId, FBaseUnitId, FUnitID), not the PPBOM
    /// columns used by the PPBOM mappings.
    /// </summary>
    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    protected override string UnitIdFieldName => "FUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseActualQty", "FBaseSelPrcdReturnQty"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Unclamped difference of actual picked and selected return. For example, 40 - 15 = 25.
        var count = Convert.ToDecimal(record["FBaseActualQty"]) -
                    Convert.ToDecimal(record["FBaseSelPrcdReturnQty"]);
        return count;
    }

    /// <summary>
    /// Requires cancel status A and document status C, and restricts rows to one bill type id given
    /// as a literal.
    /// </summary>
    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FCancelStatus", QueryType.Equals, "A"),
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FBillType", QueryType.Equals, "f4f46eb78a7149b1b7e4de98586acb67")
    ];

    /// <summary>
    /// The first clause checks that non-base actual exceeds selected return. The IN subquery walks
    /// MO, MO entry, PPBOM and PPBOM entry to T_PRD_PICKMTRLDATA via FPPBOMENTRYID, under the same
    /// MO and PPBOM status conditions as the PPBOM return mapping.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "(FActualQty - FSelPrcdReturnQty) > 0  AND  t1.FENTRYID IN (SELECT V5.FENTRYID FROM T_PRD_MO V0 INNER JOIN T_PRD_MOENTRY V1 ON V0.FID = V1.FID\r\n                                            LEFT JOIN T_PRD_MOENTRY_A V2 ON V1. FENTRYID = V2.FENTRYID AND V1.FID = V2.FID \r\n                                            LEFT JOIN T_PRD_PPBOM V3 ON V2.FENTRYID = V3.FMOENTRYID\r\n                                            INNER JOIN T_PRD_PPBOMENTRY_Q V4 ON V3.FID = V4.FID\r\n                                            INNER JOIN T_PRD_PICKMTRLDATA V5 ON V4.FENTRYID = V5.FPPBOMENTRYID WHERE 1 = 1\r\n AND V3.FMOEntryID = V1.FENTRYID AND V1.FPRODUCTTYPE = 1 AND V0.FDOCUMENTSTATUS = 'C' AND V0.FCANCELSTATUS='A' AND V1.FISSUSPEND = '0' AND V3.FDOCUMENTSTATUS = 'C' AND V2.FSTATUS IN ('3','5','4') \r\n)";

}
