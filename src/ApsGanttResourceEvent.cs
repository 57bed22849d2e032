/*
 * Result of a Gantt operation: the changed row and event, the old and new resource ids, and
 * further events changed along with it.
 */
namespace Lanvirex.Application;

/// <summary>甘特图操作的结果：变动后的资源行与事件</summary>
public class ApsGanttResourceEvent
{
    public ApsGanttResource Resource { get; set; }
    public ApsGanttEvent Event { get; set; }
    /// <summary>距今天数</summary>
    public int Duration { get; set; }
    public string OldResource { get; set; }
    public string NewResource { get; set; }
    /// <summary>连带变动的其他事件</summary>
    public List<ApsGanttResourceEvent> GanttResourceEvents { get; set; } = new();
}
