/*
 * Entry states 0 to 2; Finish aliases All (2), and the other four trailing names alias New (0).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>入库通知单分录状态</summary>
public enum StkInNoticeEntryStatus
{
    [Description("新建")]
    New,
    [Description("部分入库")]
    Part,
    [Description("全部入库")]
    All,
    InWaiting = New,
    NoArrive = New,
    Finish = All,
    PendingReceive = New,
    待入库 = New,
}
