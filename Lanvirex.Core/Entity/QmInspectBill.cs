namespace Lanvirex.Core.Entity;

public class QmInspectBill : BillEntityBase
{
    public static string BillNo { get; set; }
    public static DateTime Date { get; set; }
    public static string DocumentStatus { get; set; }
    public static string SupplierName { get; set; }
    public static int PurchaseBillNo { get; set; }
    public static string InStockBillNo { get; set; }
    public static string SupplierNumber { get; set; }
    public static string Memo { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public long Id { get; set; }
    public long SupplierId { get; set; }
    public string Supplier { get; set; }
    public string Owner { get; set; }
    public long OwnerId { get; set; }
}
