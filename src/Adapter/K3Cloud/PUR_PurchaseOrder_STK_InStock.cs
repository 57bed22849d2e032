/*
 * Maps PUR_PurchaseOrder rows to STK_InStock under rule PUR_PurchaseOrder-STK_InStock. The offered
 * quantity is stock base quantity minus stock-joined base quantity. Status and bill-type filters
 * apply, and two magnitude checks against stock-in and joined quantities must both hold.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 采购订单->采购入库单
/// </summary>
public class PUR_PurchaseOrder_STK_InStock : SourceQueryBase
{
    public override string SourceFormId => "PUR_PurchaseOrder";
    public override string TargetFormId => "STK_InStock";
    public override string RuleId => "PUR_PurchaseOrder-STK_InStock";

    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    protected override string UnitIdFieldName => "FStockUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FStockBaseQty", "FSTOCKJOINBASEQTY"
    ];

    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Unclamped difference. For example, 150 - 50 = 100.
        var count =
            Convert.ToDecimal(record["FStockBaseQty"]) - Convert.ToDecimal(record["FSTOCKJOINBASEQTY"]);
        return count;
    }

    /// <summary>
    /// These are the receive-bill mapping's status filters without FChangeStatus, plus two bill
    /// type ids excluded by literal.
    /// </summary>
    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FCancelStatus", QueryType.Equals, "A"),
        new("FCloseStatus", QueryType.Equals, "A"),
        new("FMRPFreezeStatus", QueryType.Equals, "A"),
        new("FMRPTerminateStatus", QueryType.Equals, "A"),
        new("FMRPCloseStatus", QueryType.Equals, "A"),
        new("FChangeFlag", QueryType.NotEquals, "I"),
        new("FBillTypeID", QueryType.NotEquals, "b0677860cd16433895be5f520086b69f"),
        new("FBillTypeID", QueryType.NotEquals, "b8df755fd92b4c2baedef2439c29f793")
    ];

    /// <summary>
    /// Both checks must hold. For example, delivery maximum 100 with stock-in 40 and joined 100
    /// fails the second check because 100 is not above 100.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "(ABS(FBaseDeliveryMaxQty)>ABS(FBASESTOCKINQTY)) AND (ABS(FBaseDeliveryMaxQty) > ABS(FBASEJOINQTY))";
}
