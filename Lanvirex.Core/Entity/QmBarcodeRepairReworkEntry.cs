namespace Lanvirex.Core.Entity;

public class QmBarcodeRepairReworkEntry
{
    public int Seq { get; set; }
    public string ReworkOperNo { get; set; }
    public long ReworkOperId { get; set; }
}
