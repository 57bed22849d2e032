namespace Lanvirex.Core.Entity;

public class StkAdjustment : BillEntityBase
{
    public long Id { get; set; }
    public string BillType { get; set; }
    public int? WarehouseId { get; set; }
    public List<StkAdjustmentEntry> Entries { get; set; }
    public DateTime Date { get; set; }
    public string[] ContractProject { get; set; }
    public object[] BillNo { get; set; }
    public string PushFlag { get; set; }
    public long DepartmentId { get; set; }
    public string EsBillNo { get; set; }
    public string EsId { get; set; }
    public string Memo { get; set; }
    public static long CustomerId { get; set; }
    public static string OutType { get; set; }
    public static string Expense { get; set; }
    public static string ProjectName { get; set; }
    public static long EmployeeId { get; set; }
    public static long SupplierId { get; set; }
    public static long StockDepartmentId { get; set; }
    public static string StorageType { get; set; }
    public static string InventoryDirection { get; set; }
    public string DocumentStatus { get; set; }
}
