/*
 * Everything the Gantt chart shows: resource rows, their events, the date range and the dates with
 * no working day.
 */
namespace Lanvirex.Application;

/// <summary>甘特图数据</summary>
public class ApsGanttOutput
{
    public List<ApsGanttResource> Resources { get; set; }
    public List<ApsGanttEvent> Events { get; set; }
    public DateTime BeginDate { get; set; }
    public DateTime? EndDate { get; set; }
    public int Duration { get; set; }
    /// <summary>没有工作日记录的日期（yyyy-MM-dd）</summary>
    public List<string> Holidays { get; set; }
}
