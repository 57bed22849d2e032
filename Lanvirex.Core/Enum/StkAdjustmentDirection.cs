/*
 * Increase is 0, and so the default; Decrease is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>库存调整方向</summary>
public enum StkAdjustmentDirection
{
    [Description("增加")]
    Increase,
    [Description("减少")]
    Decrease,
}
