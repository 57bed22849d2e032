namespace Lanvirex.Core.Entity;

public class StkStockCountEntry
{
    public long WhAreaId { get; set; }
    public int? CountQty { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public int? AcctQty { get; set; }
    public string EsEntryId { get; set; }
    public int EntryId { get; set; }
    public long Id { get; set; }
    public int Seq { get; set; }
    public long MaterialId { get; set; }
    public string Material { get; set; }
    public string WhArea { get; set; }
    public long WhLocId { get; set; }
    public string WhLoc { get; set; }
    public long UnitId { get; set; }
    public string Unit { get; set; }
    public int GainQty { get; set; }
    public int LossQty { get; set; }
    public bool IsSystem { get; set; }
    public long CountUserId { get; set; }
    public string? CountUserName { get; set; }
    public DateTime? CountTime { get; set; }
}
