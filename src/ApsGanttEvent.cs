/*
 * Data for one Gantt chart bar: one schedule entry's quantity on one line for one day, with the
 * display and scheduling details the chart needs.
 */
namespace Lanvirex.Application;

/// <summary>甘特图事件：一条排程明细（某产线某日的数量）</summary>
public class ApsGanttEvent
{
    public long Id { get; set; }
    /// <summary>"LineId|MiId"，与 ApsGanttResource.Id 对应</summary>
    public string ResourceId { get; set; }
    public long LineId { get; set; }
    public string Title { get; set; }
    public DateTime Start { get; set; }
    /// <summary>
    /// CreateGanttResourceEvent sets End to the last second of Start's day, 23:59:59.
    /// </summary>
    public DateTime End { get; set; }
    public int Qty { get; set; }
    public string MiBillNo { get; set; }
    /// <summary>
    /// CreateGanttResourceEvent sets this to Qty times WorkingMinutes, e.g. 50 × 3 = 150.
    /// </summary>
    public int ToTalUseMinutes { get; set; }
    public int WorkingMinutes { get; set; }
    public bool IsTemp { get; set; }
    public string Color { get; set; }
    public bool IsNoMove { get; set; }
    public decimal FinishQty { get; set; }
    public string FollowLineBillNo { get; set; }
    public BdMaterialGroupPriority? MaterialGroupPriority { get; set; }
    public decimal JobSwitchTime { get; set; }
}
