/*
 * 正常 aliases Normal (0); Enable is 1 and Use is 2, all explicit.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 批号状态
/// </summary>
public enum BdBatchStatus
{
    [Description("正常")]
    Normal = 0,
    正常 = Normal,
    [Description("启用")]
    Enable = 1,
    [Description("使用")]
    Use = 2,
}
