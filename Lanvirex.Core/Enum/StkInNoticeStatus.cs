/*
 * Notice states 0 to 2; AuditPass, PendingReceive and 待入库 are aliases of New (0).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>入库通知单状态</summary>
public enum StkInNoticeStatus
{
    [Description("新建")]
    New,
    [Description("部分入库")]
    Part,
    [Description("全部入库")]
    All,
    AuditPass = New,
    PendingReceive = New,
    待入库 = New,
}
