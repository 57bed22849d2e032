/*
 * Receipt state of an inbound notice line: none 0, part 1, all 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>入库通知单分录收货状态</summary>
public enum StkInNoticeEntryReceiveStatus
{
    [Description("未收货")]
    New,
    [Description("部分收货")]
    Part,
    [Description("全部收货")]
    All,
}
