/*
 * Implicit values: NotSchedule 0, 预安排 1, Scheduled 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>排程状态</summary>
public enum ApsMiStatus
{
    [Description("未排程")] NotSchedule,
    [Description("预安排")] 预安排,
    [Description("已排程")] Scheduled,
}
