namespace Lanvirex.Core.Entity;

public class PrdCutterOutEntry
{
    public int EntryId { get; set; }
    public int Id { get; set; }
    public int Seq { get; set; }
    public long CutterId { get; set; }
    public EngCutter Cutter { get; set; }
    public long WhAreaId { get; set; }
    public BdWhArea WhArea { get; set; }
    public long WhLocId { get; set; }
    public BdWhLoc WhLoc { get; set; }
}
