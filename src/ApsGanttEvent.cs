namespace Lanvirex.Application;

public class ApsGanttEvent
{
    public long Id { get; set; }
    public string ResourceId { get; set; }
    public long LineId { get; set; }
    public string Title { get; set; }
    public string Start { get; set; }
    public string End { get; set; }
    public decimal Qty { get; set; }
    public string MiBillNo { get; set; }
    public int ToTalUseMinutes { get; set; }
    public int WorkingMinutes { get; set; }
    public bool IsTemp { get; set; }
    public string Color { get; set; }
    public bool IsNoMove { get; set; }
    public decimal FinishQty { get; set; }
    public string FollowLineBillNo { get; set; }
    public string MaterialGroupPriority { get; set; }
    public DateTime? JobSwitchTime { get; set; }
}
