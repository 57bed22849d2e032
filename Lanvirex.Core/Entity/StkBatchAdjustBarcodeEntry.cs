namespace Lanvirex.Core.Entity;

public class StkBatchAdjustBarcodeEntry
{
    public long BarcodeId { get; set; }
    public decimal Qty { get; set; }
    public long RelEntryId { get; set; }
    public int RelEntrySeq { get; set; }
    public string Barcode { get; set; }
}
