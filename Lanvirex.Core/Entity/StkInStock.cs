using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkInStock : BillEntityBase
{
    public long? Id { get; set; }
    public DateTime Date { get; set; }
    public string BillType { get; set; }
    public int WarehouseId { get; set; }
    public long DepartmentId { get; set; }
    public long? SupplierId { get; set; }
    public long? CustomerId { get; set; }
    public PushFlag PushFlag { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public string BillNo { get; set; }
    public static string EsBillNo { get; set; }
    public static string DocumentStatus { get; set; }
    public static string WarehouseNumber { get; set; }
    public static string WarehouseName { get; set; }
    public static string DepartmentNumber { get; set; }
    public static string DepartmentName { get; set; }
    public static string SupplierNumber { get; set; }
    public static string SupplierName { get; set; }
    public static string CustomerNumber { get; set; }
    public static string CustomerName { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
    public static bool IsCancel { get; set; }
    public static DateTime? CancelTime { get; set; }
    public static string CancelUserName { get; set; }
    public string EsId { get; set; }
    public string Memo { get; set; }
    public string Department { get; set; }
    public string Supplier { get; set; }
    public string BaseProperty { get; set; }
}
