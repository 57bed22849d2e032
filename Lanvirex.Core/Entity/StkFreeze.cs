using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkFreeze
{
    public string DocumentStatus { get; set; }
    public DateTime Date { get; set; }
    public string BillType { get; set; }
    public int WarehouseId { get; set; }
    public string Warehouse { get; set; }
    public long DepartmentId { get; set; }
    public string Department { get; set; }
    public string Memo { get; set; }
    public PushFlag PushFlag { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public static string BillNo { get; set; }
    public static string EsBillNo { get; set; }
    public static string WarehouseNumber { get; set; }
    public static string WarehouseName { get; set; }
    public static string DepartmentNumber { get; set; }
    public static string DepartmentName { get; set; }
    public static string Entries_MaterialNumber { get; set; }
    public static string Entries_MaterialName { get; set; }
    public static string Entries_BatchNo { get; set; }
    public static string Entries_WhAreaNumber { get; set; }
    public static string Entries_WhAreaName { get; set; }
    public static string Entries_WhLocNumber { get; set; }
    public static string Entries_WhLocName { get; set; }
    public static string Entries_ContainerNumber { get; set; }
    public static string Entries_OwnerNumber { get; set; }
    public static string Entries_OwnerName { get; set; }
    public static string Entries_SrcBillNo { get; set; }
    public static int Entries_Seq { get; set; }
    public static string Entries_EntryStatus { get; set; }
    public static DateTime? Entries_ProduceDate { get; set; }
    public static DateTime? Entries_ExpiryDate { get; set; }
    public static decimal Entries_Qty { get; set; }
    public static decimal Entries_UnFreezeQty { get; set; }
    public static decimal Entries_RemainUnFreezeQty { get; set; }
    public static string Entries_UnitNumber { get; set; }
    public static string Entries_UnitName { get; set; }
    public static string Entries_AuxPropValueNumber { get; set; }
    public static string Entries_AuxPropValueName { get; set; }
    public static int Entries_SrcBillEntrySeq { get; set; }
    public static string Entries_EntryMemo { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
    public static bool IsCancel { get; set; }
    public static DateTime? CancelTime { get; set; }
    public static string CancelUserName { get; set; }
    public long? Id { get; set; }
}
