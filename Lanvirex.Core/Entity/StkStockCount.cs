using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkStockCount
{
    public long Id { get; set; }
    public string BillNo { get; set; }
    public StockCountStatus StockCountStatus { get; set; }
    public int EsId { get; set; }
    public static string EsBillNo { get; set; }
    public long WarehouseId { get; set; }
    public string BillType { get; set; }
    public string Name { get; set; }
    public DateTime? CreateTime { get; set; }
}
