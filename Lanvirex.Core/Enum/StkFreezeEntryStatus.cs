/*
 * Freeze entry states 0 to 2: not run, partly thawed, thawed.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>冻结单分录状态</summary>
public enum StkFreezeEntryStatus
{
    [Description("未执行")]
    未执行,
    [Description("部分解冻")]
    部分解冻,
    [Description("已解冻")]
    已解冻,
}
