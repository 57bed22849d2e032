namespace Lanvirex.Core.Entity;

public class BarAdjustLog
{
    public long BarcodeId { get; set; }
    public long BarcodeLogId { get; set; }
    public string Barcode { get; set; }
    public string BillNo { get; set; }
}
