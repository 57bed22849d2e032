/*
 * Maps PUR_MRAPP rows to PUR_MRB under rule PUR_MRAPP-PUR_MRB. The base quantity minus
 * already-joined quantity is the offered amount, and the SQL condition admits rows where it is
 * positive.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 退料申请单->采购退料单
/// </summary>
public class PUR_MRAPP_PUR_MRB : SourceQueryBase
{
    public override string SourceFormId => "PUR_MRAPP";
    public override string TargetFormId => "PUR_MRB";
    public override string RuleId => "PUR_MRAPP-PUR_MRB";

    protected override string MaterialIdFieldName => "FMATERIALID";
    protected override string BaseUnitIdFieldName => "FBASEUNITID";
    protected override string UnitIdFieldName => "FUNITID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBASEUNITQTY", "FBASEMRJOINQTY"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Unclamped difference. For example, 30 - 12 = 18.
        var count = Convert.ToDecimal(record["FBASEUNITQTY"]) - Convert.ToDecimal(record["FBASEMRJOINQTY"]);
        return count;
    }

    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C")
    ];

    /// <summary>
    /// Uses the same two fields as CalcBaseUnitQty, admitting rows where the difference is above
    /// zero.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "FBASEUNITQTY-FBASEMRJOINQTY>0";
}
