using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkOutStock : BillEntityBase
{
    public long? Id { get; set; }
    public static string BillType { get; set; }
    public DateTime Date { get; set; }
    public StkOutStockStatus Status { get; set; }
    public int WarehouseId { get; set; }
    public long DepartmentId { get; set; }
    public long? SupplierId { get; set; }
    public long? CustomerId { get; set; }
    public string PushFlag { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public string BillNo { get; set; }
    public static string DocumentStatus { get; set; }
    public static string EsBillNo { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
    public static bool IsCancel { get; set; }
    public static DateTime? CancelTime { get; set; }
    public static string CancelUserName { get; set; }
    public DateTime? BillDate { get; set; }
    public string StkOutStockLine { get; set; }
    public string Memo { get; set; }
    public string EsId { get; set; }
}
