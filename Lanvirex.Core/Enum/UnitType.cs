/*
 * Basic unit is 0, and so the default; auxiliary is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 单位类型：基本单位，或以基本单位为基准的辅助单位
/// </summary>
public enum UnitType
{
    [Description("基本单位")]
    Basic = 0,
    [Description("辅助单位")]
    Aux = 1,
}
