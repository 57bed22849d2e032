/*
 * Outer box is 0 and inner box is 1; the other names alias those two values.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum.Proj;

/// <summary>
/// 箱码类型
/// </summary>
public enum BoxCodeType
{
    [Description("外箱")]
    OuterBox = 0,
    外箱 = OuterBox,
    OutBox = OuterBox,

    [Description("内箱")]
    InnerBox = 1,
    内箱 = InnerBox,
}
