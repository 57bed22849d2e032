namespace Lanvirex.Core.Entity;

public class StkFreezeEntry
{
    public int Seq { get; set; }
    public long EsEntryId { get; set; }
    public long MaterialId { get; set; }
    public string Material { get; set; }
    public string BatchNo { get; set; }
    public string BatchFile { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public long WhAreaId { get; set; }
    public string WhArea { get; set; }
    public long WhLocId { get; set; }
    public string WhLoc { get; set; }
    public decimal Qty { get; set; }
    public long UnitId { get; set; }
    public string Unit { get; set; }
    public long OwnerId { get; set; }
    public string Owner { get; set; }
    public long AuxPropValueId { get; set; }
    public decimal AuxPropValue { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public string EntryMemo { get; set; }
}
