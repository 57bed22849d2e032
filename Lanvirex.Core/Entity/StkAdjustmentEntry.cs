namespace Lanvirex.Core.Entity;

public class StkAdjustmentEntry : EntryEntityBase
{
    public int? MaterialId { get; set; }
    public string BatchNo { get; set; }
    public long WhAreaId { get; set; }
    public decimal Qty { get; set; }
    public int? UnitId { get; set; }
    public int? OwnerId { get; set; }
    public long WhLocId { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string EsEntryId { get; set; }
    public int Seq { get; set; }
    public static decimal ExecQty { get; set; }
    public static decimal ScanQty { get; set; }
    public static string SrcBillKey { get; set; }
    public static string SrcBillNo { get; set; }
    public static int SrcBillEntrySeq { get; set; }
    public static long SrcBillId { get; set; }
    public static long SrcBillEntryId { get; set; }
    public static long SrcTaskId { get; set; }
    public static long SrcTaskEntryId { get; set; }
    public static long AuxUnitId { get; set; }
    public static long AuxPropValueId { get; set; }
    public long EntryId { get; set; }
    public long ContainerId { get; set; }
    public decimal GrossWeight { get; set; }
    public decimal PackingVolume { get; set; }
    public decimal PackingQty { get; set; }
    public string EntryMemo { get; set; }
    public List<object> BarcodeEntries { get; set; }
}
