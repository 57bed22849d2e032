/*
 * Receipt states: New 0, Part 1, All 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>收货单状态</summary>
public enum StkReceiveStatus
{
    [Description("新建")]
    New,
    [Description("部分入库")]
    Part,
    [Description("全部入库")]
    All,
}
