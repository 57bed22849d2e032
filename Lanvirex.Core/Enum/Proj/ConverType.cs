/*
 * Date conversion rule kinds: production is 0 and visit is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum.Proj;

/// <summary>
/// 日期转换规则
/// </summary>
public enum ConverType
{
    [Description("生产")]
    Production = 0,
    [Description("到访")]
    Visit = 1,
}
