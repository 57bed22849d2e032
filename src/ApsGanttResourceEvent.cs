namespace Lanvirex.Application;

public class ApsGanttResourceEvent
{
    public ApsGanttResource Resource { get; set; }
    public ApsGanttEvent Event { get; set; }
    public int Duration { get; set; }
    public string OldResource { get; set; }
    public string NewResource { get; set; }
    public string GanttResourceEvents { get; set; }
}
