namespace Lanvirex.Core.Entity;

public class PrdCutterInEntry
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
    public string OrderBillNo { get; set; }
    public long OperId { get; set; }
    public EngOper Oper { get; set; }
    public decimal FinishQty { get; set; }
    public bool IsUpkeep { get; set; }
}
