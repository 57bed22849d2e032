namespace Lanvirex.Core.Entity;

public class PrdOperOutSrcRecEntry
{
    public long EntryId { get; set; }
    public long Id { get; set; }
    public int Seq { get; set; }
    public string MiBillNo { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public string DispatchBillNo { get; set; }
    public long DispatchId { get; set; }
    public long MaterialId { get; set; }
    public string OperNo { get; set; }
    public decimal Qty { get; set; }
    public long UnitId { get; set; }
    public decimal Weight { get; set; }
    public decimal TotalWeight { get; set; }
    public decimal TotalRealWeight { get; set; }
    public bool IsFinishEqQualified { get; set; }
    public string SrcBillKey { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public string Specification { get; set; }
    public int QualifiedQty { get; set; }
}
