namespace Lanvirex.Core.Entity;

public class QmMrbWorkFlowReportEntry
{
    public long Id { get; set; }
    public long EntryId { get; set; }
    public long DepartmentId { get; set; }
    public bool IsFinal { get; set; }
    public int Seq { get; set; }
    public long JudgeUserId { get; set; }
    public string JudgeResult { get; set; }
    public DateTime JudgeTime { get; set; }
    public string Memo { get; set; }
    public string Signature { get; set; }
}
