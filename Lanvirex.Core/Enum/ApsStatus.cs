/*
 * Two states: UnScheduled is 0, which is the default, and Scheduled is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>制令单是否已排程</summary>
public enum ApsStatus
{
    [Description("未排程")] UnScheduled,
    [Description("已排程")] Scheduled,
}
