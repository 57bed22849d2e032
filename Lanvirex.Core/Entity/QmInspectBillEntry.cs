namespace Lanvirex.Core.Entity;

public class QmInspectBillEntry
{
    public int Seq { get; set; }
    public long MaterialId { get; set; }
    public string Material { get; set; }
    public decimal Qty { get; set; }
    public long NsWarehouseId { get; set; }
    public string NsWarehouse { get; set; }
}
