/*
 * Month is 0, and so the default, while day is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum.Proj;

/// <summary>
/// 日期转换映射的对象：月或日
/// </summary>
public enum MonthDay
{
    [Description("月")]
    Month = 0,
    [Description("日")]
    Day = 1,
}
