namespace Lanvirex.Core.Entity;

public class StkStockCountBarcodeLog
{
    public long BarcodeId { get; set; }
    public long StockCountId { get; set; }
    public long CreateUserId { get; set; }
    public DateTime? CreateTime { get; set; }
    public string CreateUserName { get; set; }
}
