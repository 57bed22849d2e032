namespace Lanvirex.Core.Entity;

public class ProjStockCycle : BillEntityBase
{
    public int WarehouseId { get; set; }
    public int MaterialId { get; set; }
    public int UnitId { get; set; }
    public int OwnerId { get; set; }
    public int WhAreaId { get; set; }
    public int WhLocId { get; set; }
    public string? BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public long Id { get; set; }
    public string PushFlag { get; set; }
    public long ContainerId { get; set; }
    public decimal AcctQty { get; set; }
    public decimal CountQty { get; set; }
    public int GainQty { get; set; }
    public int LossQty { get; set; }
    public List<object> BarcodeEntries { get; set; }
    public string BillNo { get; set; }
    public long CreateUserId { get; set; }
    public string? CreateUserName { get; set; }
    public string Material { get; set; }
    public bool IsCancel { get; set; }
    public DateTime? CreateTime { get; set; }
}
