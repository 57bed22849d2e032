/*
 * Two production order types; values follow declaration order, so 标准 is 0.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>制令单类型</summary>
public enum PrdMiType
{
    [Description("标准")] 标准,
    [Description("认知单")] 认知单,
}
