namespace Lanvirex.Core.Entity;

public class StkAdjustmentEntryBarcode
{
    public static long BarcodeId { get; set; }
    public static long MaterialId { get; set; }
    public static string BatchNo { get; set; }
    public static decimal Qty { get; set; }
    public static decimal AuxQty { get; set; }
}
