/*
 * Parameters for moving, splitting or removing quantity of a schedule entry on the Gantt chart,
 * from its current line to a new date and line.
 */
namespace Lanvirex.Application;

/// <summary>甘特图拖拽/拆分/删除数量的参数</summary>
public class ApsGanttEventDropInput
{
    public long ApsMiEntryId { get; set; }
    public long MiId { get; set; }
    /// <summary>原产线</summary>
    public long LineId { get; set; }
    public long NewLineId { get; set; }
    public DateTime NewDate { get; set; }
    public int Qty { get; set; }
    /// <summary>目标资源 "LineId|MiId"</summary>
    public string ResourceId { get; set; }
    public bool IsTemp { get; set; }
}
