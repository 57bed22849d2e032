namespace Lanvirex.Core.Entity;

public class EngBomEntry
{
    public string EsEntryId { get; set; }
    public int Seq { get; set; }
    public long ChildMaterialId { get; set; }
    public string ChildMaterialProp { get; set; }
    public long ChildUnitId { get; set; }
    public decimal Qty { get; set; }
}
