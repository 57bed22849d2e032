namespace Lanvirex.Application;

public class ApsGanttOutput
{
    public List<ApsGanttResource> Resources { get; set; }
    public List<ApsGanttEvent> Events { get; set; }
    public DateTime BeginDate { get; set; }
    public DateTime? EndDate { get; set; }
    public int Duration { get; set; }
    public List<string> Holidays { get; set; }
}
