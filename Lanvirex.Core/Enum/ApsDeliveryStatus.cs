/*
 * Values run 0 to 3 in declaration order, from Early to SeriouslyDelayed.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>交期状态</summary>
public enum ApsDeliveryStatus
{
    [Description("提前")] Early,
    [Description("正常")] Normal,
    [Description("延期")] Delayed,
    [Description("严重延期")] SeriouslyDelayed,
}
