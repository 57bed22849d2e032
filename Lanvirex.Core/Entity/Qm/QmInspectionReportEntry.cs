namespace Lanvirex.Core.Entity.Qm;

public class QmInspectionReportEntry
{
    public long EntryId { get; set; }
    public long Id { get; set; }
    public int Seq { get; set; }
    public long InspectMaterialCategoryEntryId { get; set; }
    public string InspectStdValue { get; set; }
    public string InspectContent { get; set; }
    public string ActualTest { get; set; }
    public string JudgmentResult { get; set; }
    public int InspectItem { get; set; }
    public string InspectWay { get; set; }
    public string Tool { get; set; }
    public string InspectToplimit { get; set; }
    public string InspectLowlimit { get; set; }
    public long? UnitId { get; set; }
    public string Memo { get; set; }
    public DateTime EntryCreateTime { get; set; }
    public long EntryCreateUserId { get; set; }
    public string EntryCreateUserName { get; set; }
}
