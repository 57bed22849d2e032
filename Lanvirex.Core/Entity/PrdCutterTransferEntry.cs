namespace Lanvirex.Core.Entity;

public class PrdCutterTransferEntry
{
    public int EntryId { get; set; }
    public int Id { get; set; }
    public int Seq { get; set; }
    public long CutterId { get; set; }
    public EngCutter Cutter { get; set; }
    public long SrcWhAreaId { get; set; }
    public BdWhArea SrcWhArea { get; set; }
    public long SrcWhLocId { get; set; }
    public BdWhLoc SrcWhLoc { get; set; }
    public long DestWhAreaId { get; set; }
    public BdWhArea DestWhArea { get; set; }
    public long DestWhLocId { get; set; }
    public BdWhLoc DestWhLoc { get; set; }
}
