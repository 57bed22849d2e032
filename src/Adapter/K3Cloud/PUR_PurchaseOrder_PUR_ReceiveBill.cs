/*
 * Maps PUR_PurchaseOrder rows to PUR_ReceiveBill under rule PUR_PurchaseOrder-PUR_ReceiveBill. The
 * offered quantity is stock base quantity minus stock-joined base quantity. Status filters and a
 * magnitude comparison of delivery maximum against joined quantity limit which order lines
 * qualify.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 采购订单->采购收料通知单
/// </summary>
public class PUR_PurchaseOrder_PUR_ReceiveBill : SourceQueryBase
{
    public override string SourceFormId => "PUR_PurchaseOrder";
    public override string TargetFormId => "PUR_ReceiveBill";
    public override string RuleId => "PUR_PurchaseOrder-PUR_ReceiveBill";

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
        // Unclamped difference, the same formula as the purchase-order-to-in-stock mapping. For
        // example, 200 - 80 = 120.
        var count = Convert.ToDecimal(record["FStockBaseQty"]) - Convert.ToDecimal(record["FSTOCKJOINBASEQTY"]);
        return count;
    }

    /// <summary>
    /// Document status C, status A for cancel, close, the three MRP flags and change status, and
    /// FChangeFlag other than I.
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
        new("FChangeStatus", QueryType.Equals, "A")
    ];

    /// <summary>
    /// ABS on both sides compares magnitudes, so a row passes when the delivery maximum exceeds the
    /// joined quantity whatever their signs. For example, -50 against 20 passes because 50 &gt; 20.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "ABS(FBaseDeliveryMaxQty) > ABS(FBASEJOINQTY )";
}
