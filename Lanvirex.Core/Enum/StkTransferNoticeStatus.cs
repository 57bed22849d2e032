/*
 * Transfer notice states: Create 0, Part 1, All 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>调拨通知单状态</summary>
public enum StkTransferNoticeStatus
{
    [Description("新建")]
    Create,
    [Description("部分调拨")]
    Part,
    [Description("全部调拨")]
    All,
}
