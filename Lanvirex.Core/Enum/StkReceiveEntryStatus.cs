/*
 * Receipt line states: New 0, Part 1, Finish 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>收货单分录状态</summary>
public enum StkReceiveEntryStatus
{
    [Description("新建")]
    New,
    [Description("部分入库")]
    Part,
    [Description("已完成")]
    Finish,
}
