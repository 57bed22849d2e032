/*
 * Actual allocation states 0 to 2, without the no-allocation case.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>出库通知单实际分配状态</summary>
public enum StkOutNoticeRealAllocateStatus
{
    [Description("未分配")]
    未分配,
    [Description("部分分配")]
    部分分配,
    [Description("全部分配")]
    全部分配,
}
