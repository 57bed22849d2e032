namespace Lanvirex.Core.Entity;

public class PrdCutterOut
{
    public DateTime Date { get; set; }
    public long EmployeeId { get; set; }
    public long DepartmentId { get; set; }
    public string OrderBillNo { get; set; }
    public long OperId { get; set; }
    public EngOper Oper { get; set; }
    public List<PrdCutterOutEntry> Entries { get; set; }
}
