/*
 * Carries a stock-count summary submission: the count, transaction and work group it belongs to,
 * plus one detail per material, location, owner and barcode with its counted quantity.
 */
using System.Collections.Generic;

namespace Lanvirex.Application;

public class StkStockCountSummaryInput
{
    public long StockCountId { get; set; }

    public long TranId { get; set; }

    public string WorkGroup { get; set; }

    public List<StkStockCountSummarySubmitDetail> Details { get; set; }
}

public class StkStockCountSummarySubmitDetail
{
    public long MaterialId { get; set; }
    public long WhLocId { get; set; }

    public long OwnerId { get; set; }

    public decimal CountQty { get; set; }

    public long BarcodeId { get; set; }

    public string Barcode { get; set; }
}
