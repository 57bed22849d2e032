namespace Lanvirex.Application.Pda.Contract;

public class PdaBarcodeInfo
{
    public string PdaBarcode { get; set; }
    public string TargetBillKey { get; set; }
    public string TargetBillId { get; set; }
    public string TargetBillEntryId { get; set; }
    public string TargetBillNo { get; set; }
    public string TargetBillEntrySeq { get; set; }
    public static long StockId { get; set; }
    public static string StockNumber { get; set; }
    public static string StockName { get; set; }
    public static long StockLocId { get; set; }
    public static string StockLocNumber { get; set; }
    public static string StockLocName { get; set; }
    public static long DcStockId { get; set; }
    public static string DcStockNumber { get; set; }
    public static string DcStockName { get; set; }
    public static long DcStockLocId { get; set; }
    public static string DcStockLocNumber { get; set; }
    public static string DcStockLocName { get; set; }
    public static long MaterialId { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static long UnitId { get; set; }
    public static string UnitNumber { get; set; }
    public static string UnitName { get; set; }
    public static string BatchNo { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static long SourceBillId { get; set; }
    public static long SourceBillEntryId { get; set; }
    public static string SourceBillKey { get; set; }
    public static string ExpPeriod { get; set; }
}
