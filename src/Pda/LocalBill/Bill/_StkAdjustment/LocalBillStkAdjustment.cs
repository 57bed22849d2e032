namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustment;

public static class LocalBillStkAdjustment
{
    public static string BillNo { get; set; }
    public static List<object> Entries { get; set; }
    public static string BillType { get; set; }
    public static long DepartmentId { get; set; }
    public static string Department { get; set; }
    public static long CustomerId { get; set; }
    public static string Customer { get; set; }
    public static string OutType { get; set; }
    public static string Expense { get; set; }
    public static string ContractProject { get; set; }
    public static string ProjectName { get; set; }
    public static string AssetCategory { get; set; }
}
