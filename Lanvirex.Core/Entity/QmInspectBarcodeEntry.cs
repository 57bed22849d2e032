namespace Lanvirex.Core.Entity;

public class QmInspectBarcodeEntry
{
    public long Id { get; set; }
    public long EntryId { get; set; }
    public int Seq { get; set; }
    public long BarcodeId { get; set; }
    public decimal InspectQty { get; set; }
    public decimal UnqualifiedQty { get; set; }
    public long DefectReasonId { get; set; }
    public string RepairResult { get; set; }
}
