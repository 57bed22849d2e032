/*
 * Task line states 0 to 3; Pending aliases Unexec (0), and Processing aliases Executing (1).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>任务单分录状态</summary>
public enum StkTaskEntryStatus
{
    [Description("未执行")]
    Unexec,
    [Description("执行中")]
    Executing,
    [Description("已完成")]
    Finished,
    [Description("手动关闭")]
    ManualClosed,
    Pending = Unexec,
    Processing = Executing,
}
