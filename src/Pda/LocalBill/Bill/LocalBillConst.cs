namespace Lanvirex.Application.Pda.LocalBill.Bill;

public static class LocalBillConst
{
    public static string ScanHead { get; set; }
    public static string Date { get; set; }
    public static string Supplier { get; set; }
    public static string BillNo { get; set; }
    public static string Id { get; set; }
    public static string SrcBillType { get; set; }
    public static string Entries { get; set; }
    public static string Material { get; set; }
    public static string SrcWhArea { get; set; }
    public static string SrcWhLoc { get; set; }
    public static string BatchNo { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static string Unit { get; set; }
    public static long OwnerId { get; set; }
    public static string Owner { get; set; }
    public static string SrcBillKey { get; set; }
    public static string SrcBillNo { get; set; }
    public static string SrcBillId { get; set; }
    public static long SrcBillEntryId { get; set; }
    public static int SrcBillEntrySeq { get; set; }
    public static long EntryId { get; set; }
    public static string Qty { get; set; }
    public static decimal ExecQty { get; set; }
    public static string BarcodeId { get; set; }
    public static string MaterialId { get; set; }
    public static string BillType { get; set; }
    public static string WarehouseId { get; set; }
    public static string DepartmentId { get; set; }
    public static string Memo { get; set; }
    public static long SrcWhAreaId { get; set; }
    public static long SrcWhLocId { get; set; }
    public static long DestWhAreaId { get; set; }
    public static long DestWhLocId { get; set; }
    public static DateTime? ExpiryDate { get; set; }
    public static long UnitId { get; set; }
    public static long SrcTaskId { get; set; }
    public static long SrcTaskEntryId { get; set; }
    public static long AuxPropValueId { get; set; }
    public static string BarcodeEntries { get; set; }
}
