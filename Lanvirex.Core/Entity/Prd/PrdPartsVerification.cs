namespace Lanvirex.Core.Entity.Prd;

public class PrdPartsVerification
{
    public static string BillNo { get; set; }
    public static DateTime? Date { get; set; }
    public static string DocumentStatus { get; set; }
    public static string Status { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string MaterialSpecification { get; set; }
    public static string BatchNo { get; set; }
    public static string UnitNumber { get; set; }
    public static string UnitName { get; set; }
    public static decimal Qty { get; set; }
    public static DateTime? UpdateTime { get; set; }
}
