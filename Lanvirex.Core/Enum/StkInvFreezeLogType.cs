/*
 * Freeze log kinds: 冻结 is 0 and 解冻 is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>库存冻结日志类型</summary>
public enum StkInvFreezeLogType
{
    [Description("冻结")]
    冻结,
    [Description("解冻")]
    解冻,
}
