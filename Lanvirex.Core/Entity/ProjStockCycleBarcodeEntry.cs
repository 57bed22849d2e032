namespace Lanvirex.Core.Entity;

public class ProjStockCycleBarcodeEntry
{
    public int Seq { get; set; }
    public long BarcodeId { get; set; }
    public long ContainerId { get; set; }
    public long MaterialId { get; set; }
    public string BatchNo { get; set; }
    public decimal Qty { get; set; }
    public long Id { get; set; }
}
