/*
 * OutBox aliases 外箱, so both are 1; 正常箱 is 0.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 包装类型
/// </summary>
public enum PackageType
{
    [Description("正常箱")]
    正常箱 = 0,
    [Description("外箱")]
    外箱 = 1,
    OutBox = 外箱,
}
