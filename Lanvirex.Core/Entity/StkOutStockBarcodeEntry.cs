namespace Lanvirex.Core.Entity;

public class StkOutStockBarcodeEntry
{
    public long BarcodeId { get; set; }
    public long MaterialId { get; set; }
    public string BatchNo { get; set; }
    public decimal Qty { get; set; }
}
