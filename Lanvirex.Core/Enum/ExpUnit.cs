/*
 * The Chinese names alias the English ones, so 日, 月 and 年 equal 0, 1 and 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 保质期单位
/// </summary>
public enum ExpUnit
{
    [Description("日")]
    Day = 0,
    日 = Day,
    [Description("月")]
    Month = 1,
    月 = Month,
    [Description("年")]
    Year = 2,
    年 = Year,
}
