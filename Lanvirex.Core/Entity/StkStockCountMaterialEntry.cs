namespace Lanvirex.Core.Entity;

public class StkStockCountMaterialEntry
{
    public long Id { get; set; }
    public int Seq { get; set; }
    public long MaterialId { get; set; }
}
