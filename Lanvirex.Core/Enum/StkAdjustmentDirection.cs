using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>库存调整方向</summary>
public enum StkAdjustmentDirection
{
    [Description("增加")]
    In,
    [Description("减少")]
    Out,
}
