/*
 * An unpack record is NORMAL (0) or REVERSED (1).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>拆包状态</summary>
public enum StkUnpackStatus
{
    [Description("正常")]
    NORMAL,
    [Description("已冲回")]
    REVERSED,
}
