/*
 * Plain data holder without table attributes or a base entity, carrying two entry text fields, a
 * lot number and an optional quantity.
 */
namespace Lanvirex.Core.Entity;

public class StkStockingNoticeOrderBarcodeEntry
{
    public string StockingNoticeOrderEntry { get; set; }
    public string StockingNoticeOrderEntry_Link { get; set; }
    public string LotNumber { get; set; }
    public decimal? Qty { get; set; }
}
