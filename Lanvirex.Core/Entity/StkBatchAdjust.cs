namespace Lanvirex.Core.Entity;

public class StkBatchAdjust
{
    public static string BillNo { get; set; }
    public static string DocumentStatus { get; set; }
    public static DateTime? Date { get; set; }
    public static string BillType { get; set; }
    public static string WarehouseNumber { get; set; }
    public static string WarehouseName { get; set; }
    public static string PushFlag { get; set; }
    public static string EsBillNo { get; set; }
    public static int Entries_Seq { get; set; }
    public static string Entries_MaterialNumber { get; set; }
    public static string Entries_MaterialName { get; set; }
    public static string Entries_SrcBatchNo { get; set; }
    public static DateTime? Entries_SrcProduceDate { get; set; }
    public static DateTime? Entries_SrcExpiryDate { get; set; }
    public static string Entries_DestBatchNo { get; set; }
    public static DateTime? Entries_DestProduceDate { get; set; }
    public static DateTime? Entries_DestExpiryDate { get; set; }
    public static string Entries_WhAreaNumber { get; set; }
    public static string Entries_WhAreaName { get; set; }
    public static string Entries_WhLocNumber { get; set; }
    public static string Entries_WhLocName { get; set; }
    public static decimal Entries_Qty { get; set; }
    public static string Entries_UnitNumber { get; set; }
    public static string Entries_UnitName { get; set; }
    public static string Entries_ContainerNumber { get; set; }
    public static string Entries_OwnerNumber { get; set; }
    public static string Entries_OwnerName { get; set; }
    public static string Entries_AuxPropValueNumber { get; set; }
    public static string Entries_AuxPropValueName { get; set; }
    public static string Entries_EntryMemo { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
    public static bool IsCancel { get; set; }
    public static DateTime? CancelTime { get; set; }
    public static string CancelUserName { get; set; }
    public static int WarehouseId { get; set; }
    public static long Entries_WhAreaId { get; set; }
    public static long Entries_OwnerId { get; set; }
    public List<StkBatchAdjustEntry> Entries { get; set; }
    public long? Id { get; set; }
}
