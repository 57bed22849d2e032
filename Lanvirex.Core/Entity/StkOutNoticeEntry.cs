namespace Lanvirex.Core.Entity;

public class StkOutNoticeEntry : EntryEntityBase
{
    public string EsEntryId { get; set; }
    public static string NsBillNo { get; set; }
    public int Seq { get; set; }
    public int? MaterialId { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public long WhAreaId { get; set; }
    public decimal Qty { get; set; }
    public int? UnitId { get; set; }
    public int? OwnerId { get; set; }
    public string EntryStatus { get; set; }
    public int OutQty { get; set; }
    public decimal RemainOutQty { get; set; }
    public int AllocateQty { get; set; }
    public int GrossWeight { get; set; }
    public int PackingVolume { get; set; }
    public int PackingQty { get; set; }
    public decimal Price { get; set; }
    public int TotalPrice { get; set; }
    public long SoId { get; set; }
    public long SoTranId { get; set; }
    public long PoId { get; set; }
    public long PoTranId { get; set; }
    public string Material { get; set; }
    public string BatchFile { get; set; }
    public string WhArea { get; set; }
    public long WhLocId { get; set; }
    public string WhLoc { get; set; }
    public string Unit { get; set; }
    public string Owner { get; set; }
    public long AuxPropValueId { get; set; }
    public decimal AuxPropValue { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public string EntryMemo { get; set; }
    public int MadeQty { get; set; }
    public string PurOrderBillEntryId { get; set; }
    public long Id { get; set; }
}
