/*
 * Outbound notice states 0 to 3; 待出库 is an alias of Create (0).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>出库通知单状态</summary>
public enum StkOutNoticeStatus
{
    [Description("新建")]
    Create,
    [Description("部分出库")]
    Part,
    [Description("全部出库")]
    All,
    [Description("手动关闭")]
    ManualClose,
    待出库 = Create,
}
