/*
 * Text 0 and Select 1 are explicit, so reordering keeps their values.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 辅助属性类型的录入方式
/// </summary>
public enum BdAuxPropTypeInputType
{
    [Description("文本")]
    Text = 0,
    [Description("选择")]
    Select = 1,
}
