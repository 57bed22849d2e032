namespace Lanvirex.Core.Entity;

public class ApsMiEntry
{
    public long ApsMiId { get; set; }
    public int Date { get; set; }
    public long LineId { get; set; }
    public int Qty { get; set; }
    public long Id { get; set; }
    public List<object> ApsMi { get; set; }
    public long MiId { get; set; }
    public decimal FinishQty { get; set; }
    public int WorkingQty { get; set; }
    public int WorkingMinutes { get; set; }
    public decimal JobSwitchTime { get; set; }
    public int TotalWorkingMinutes { get; set; }
}
