/*
 * A schedule entry with its bill and line loaded; CreateGanttResourceEvent turns it into a Gantt
 * event with its timing and totals.
 */
namespace Lanvirex.Application;

/// <summary>排程明细数据（带排程单），用来生成甘特图事件</summary>
public class ApsMiEntryData
{
    public long Id { get; set; }
    public long ApsMiId { get; set; }
    public ApsMi ApsMi { get; set; }
    public long LineId { get; set; }
    public PrdLine Line { get; set; }
    public DateTime Date { get; set; }
    public int Qty { get; set; }
    public int WorkingMinutes { get; set; }
    public decimal FinishQty { get; set; }
    public decimal JobSwitchTime { get; set; }
}
