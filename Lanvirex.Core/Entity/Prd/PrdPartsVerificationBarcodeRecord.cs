namespace Lanvirex.Core.Entity.Prd;

public class PrdPartsVerificationBarcodeRecord
{
    public long Id { get; set; }
    public long BarcodeId { get; set; }
    public long OpUserId { get; set; }
    public DateTime VerificationTime { get; set; }
    public decimal Qty { get; set; }
}
