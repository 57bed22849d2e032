namespace Lanvirex.Core.Entity;

public class StkInNoticeEntry : EntryEntityBase
{
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string BatchNo { get; set; }
    public static string WhAreaNumber { get; set; }
    public static string WhAreaName { get; set; }
    public static string OwnerNumber { get; set; }
    public static string OwnerName { get; set; }
    public static string SrcBillNo { get; set; }
    public static int Seq { get; set; }
    public static string EntryStatus { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static DateTime? ExpiryDate { get; set; }
    public static decimal Qty { get; set; }
    public static int ReceiveQty { get; set; }
    public static decimal RemainReceiveQty { get; set; }
    public static int InQty { get; set; }
    public static decimal RemainInQty { get; set; }
    public static int ReturnQty { get; set; }
    public static string UnitNumber { get; set; }
    public static string UnitName { get; set; }
    public static string AuxPropValueNumber { get; set; }
    public static string AuxPropValueName { get; set; }
    public static int GrossWeight { get; set; }
    public static int PackingVolume { get; set; }
    public static int PackingQty { get; set; }
    public static decimal Price { get; set; }
    public static int TotalPrice { get; set; }
    public static int SrcBillEntrySeq { get; set; }
    public static string EntryMemo { get; set; }
    public static int MadeQty { get; set; }
    public static int? MaterialId { get; set; }
    public static long AuxPropValueId { get; set; }
    public static decimal AuxPropValue { get; set; }
    public string EsEntryId { get; set; }
    public string Material { get; set; }
    public string BatchFile { get; set; }
    public long WhAreaId { get; set; }
    public string WhArea { get; set; }
    public int? UnitId { get; set; }
    public string Unit { get; set; }
    public int? OwnerId { get; set; }
    public string Owner { get; set; }
    public string SrcBillKey { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public static string NsBillNo { get; set; }
    public long Id { get; set; }
    public long EntryId { get; set; }
}
