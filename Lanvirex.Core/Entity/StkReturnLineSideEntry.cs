namespace Lanvirex.Core.Entity;

public class StkReturnLineSideEntry
{
    public long EntryId { get; set; }
    public long BarcodeId { get; set; }
    public long MaterialId { get; set; }
    public string BatchNo { get; set; }
    public long ContainerId { get; set; }
    public decimal Qty { get; set; }
    public long SupplierId { get; set; }
    public long UnitId { get; set; }
}
