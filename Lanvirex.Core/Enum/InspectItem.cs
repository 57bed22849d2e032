/*
 * Appearance 0, Size 1, Performance 2, by declaration order.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验项目类别</summary>
public enum InspectItem
{
    [Description("外观")] Appearance,
    [Description("尺寸")] Size,
    [Description("性能")] Performance,
}
