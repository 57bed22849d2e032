namespace Lanvirex.Core.Entity;

public class StkStockCountWhAreaEntry
{
    public long Id { get; set; }
    public int Seq { get; set; }
    public long WhAreaId { get; set; }
}
