namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class BarcodeKeys
{
    public static string Id { get; set; }
    public static string Barcode { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string StockName { get; set; }
    public static string ScanQty { get; set; }
    public static string Qty { get; set; }
    public static long StockId { get; set; }
    public static string StockNumber { get; set; }
    public static long StockLocId { get; set; }
    public static string StockLocNumber { get; set; }
    public static string StockLocName { get; set; }
    public static string DcStockName { get; set; }
    public static long DcStockId { get; set; }
    public static string DcStockNumber { get; set; }
    public static long DcStockLocId { get; set; }
    public static string DcStockLocNumber { get; set; }
    public static string DcStockLocName { get; set; }
}
