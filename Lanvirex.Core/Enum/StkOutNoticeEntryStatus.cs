/*
 * Outbound notice line states 0 to 3, with ShutOff at 3; 待出库 aliases Create (0).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>出库通知单分录状态</summary>
public enum StkOutNoticeEntryStatus
{
    [Description("新建")]
    Create,
    [Description("部分出库")]
    Part,
    [Description("已完成")]
    Finished,
    [Description("手动关闭")]
    ShutOff,
    待出库 = Create,
}
