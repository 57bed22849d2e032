using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkInNotice : EntityBase
{
    public static object[] BillType { get; set; }
    public static object[] BillNo { get; set; }
    public static string EsBillNo { get; set; }
    public static string DocumentStatus { get; set; }
    public static StkInNoticeStatus Status { get; set; }
    public static DateTime Date { get; set; }
    public static string WarehouseNumber { get; set; }
    public static string WarehouseName { get; set; }
    public static string DepartmentNumber { get; set; }
    public static string DepartmentName { get; set; }
    public static string SupplierNumber { get; set; }
    public static string SupplierName { get; set; }
    public static string CustomerNumber { get; set; }
    public static string CustomerName { get; set; }
    public static IEnumerable<object> Entries { get; set; }
    public static string OrderBillNo { get; set; }
    public static string PushFlag { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
    public static bool IsCancel { get; set; }
    public static DateTime? CancelTime { get; set; }
    public static string CancelUserName { get; set; }
    public int? WarehouseId { get; set; }
    public string Memo { get; set; }
    public string EsId { get; set; }
    public string Warehouse { get; set; }
    public int? DepartmentId { get; set; }
    public string Department { get; set; }
    public int? SupplierId { get; set; }
    public string Supplier { get; set; }
    public int? CustomerId { get; set; }
    public string Customer { get; set; }
    public long Id { get; set; }
    public string SalOrderNo { get; set; }
    public DateTime? RequestDate { get; set; }
    public string InStockType { get; set; }
}
