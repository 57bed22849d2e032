/*
 * Task states 0 to 2, without the manual close that task lines have.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>任务单状态</summary>
public enum StkTaskStatus
{
    [Description("未执行")]
    Unexec,
    [Description("执行中")]
    Executing,
    [Description("已完成")]
    Finished,
}
