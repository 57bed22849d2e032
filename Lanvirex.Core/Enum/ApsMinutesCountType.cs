/*
 * CycleTime is 0 and TotalTime 1; each Description gives the display text.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>工时计算方式</summary>
public enum ApsMinutesCountType
{
    [Description("节拍")] CycleTime,
    [Description("总工时")] TotalTime,
}
