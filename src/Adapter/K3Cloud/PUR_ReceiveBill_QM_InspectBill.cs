/*
 * Maps PUR_ReceiveBill rows to QM_InspectBill under rule QM_PURReceive2Inspect. The offered
 * quantity is received base minus check-joined base, limited to rows flagged for incoming
 * inspection with a positive remainder.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 采购收料通知单->采购检验单
/// </summary>
public class PUR_ReceiveBill_QM_InspectBill : SourceQueryBase
{
    public override string SourceFormId => "PUR_ReceiveBill";
    public override string TargetFormId => "QM_InspectBill";
    public override string RuleId => "QM_PURReceive2Inspect";

    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    protected override string UnitIdFieldName => "FStockUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseUnitQty", "FCheckJoinBaseQty"
    ];

    /// <summary>
    /// Unclamped difference. For example, 80 - 30 = 50.
    /// </summary>
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache) =>
        Convert.ToDecimal(record["FBaseUnitQty"]) - Convert.ToDecimal(record["FCheckJoinBaseQty"]);

    /// <summary>
    /// FCheckInComing is compared with a boolean true here, while the SQL in the other receive-bill
    /// mappings compares it to '0'.
    /// </summary>
    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FCheckInComing", QueryType.Equals, true)
    ];

    /// <summary>
    /// The SQL filter applies the same difference, admitting rows above zero.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "( FBaseUnitQty - FCheckJoinBaseQty > 0  ) ";
}
