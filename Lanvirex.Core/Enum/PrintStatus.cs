/*
 * 未打印 is 0, so an unset field reads as not printed; 已打印 is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>打印状态</summary>
public enum PrintStatus
{
    [Description("未打印")]
    未打印,
    [Description("已打印")]
    已打印,
}
