/*
 * Task kinds: inbound 0, outbound 1, move 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>任务类型</summary>
public enum StkTaskType
{
    [Description("入库")]
    In,
    [Description("出库")]
    Out,
    [Description("移库")]
    Move,
}
