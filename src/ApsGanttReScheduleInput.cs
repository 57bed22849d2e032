/*
 * Lists the production lines to reschedule; the list starts empty, not null.
 */
namespace Lanvirex.Application;

/// <summary>按产线重新排程</summary>
public class ApsGanttReScheduleInput
{
    public List<long> LineIds { get; set; } = new();
}
