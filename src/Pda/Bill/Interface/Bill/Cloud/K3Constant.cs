namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class K3Constant
{
    public static string FID { get; set; }
    public static string FNumber { get; set; }
    public static string FName { get; set; }
    public static string StockId { get; set; }
    public static string StockNumber { get; set; }
    public static string StockName { get; set; }
    public static string StockLocId { get; set; }
    public static string StockLocNumber { get; set; }
    public static string StockLocName { get; set; }
}
