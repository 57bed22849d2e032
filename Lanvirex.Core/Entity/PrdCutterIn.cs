namespace Lanvirex.Core.Entity;

public class PrdCutterIn
{
    public DateTime Date { get; set; }
    public long EmployeeId { get; set; }
    public long DepartmentId { get; set; }
    public string Memo { get; set; }
    public List<PrdCutterInEntry> Entries { get; set; }
}
