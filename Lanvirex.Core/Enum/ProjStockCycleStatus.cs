/*
 * N (0, not ended) is the default, and Y (1) marks an ended count.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 循环盘点状态
/// </summary>
public enum ProjStockCycleStatus
{
    [Description("未结束")]
    N,
    [Description("已结束")]
    Y,
}
