/*
 * Allocation states 0 to 3; 无需分配 (3) marks notices that need no allocation.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>出库通知单分配状态</summary>
public enum StkOutNoticeAllocateStatus
{
    [Description("未分配")]
    未分配,
    [Description("部分分配")]
    部分分配,
    [Description("全部分配")]
    全部分配,
    [Description("无需分配")]
    无需分配,
}
