/*
 * Ordered by readiness: UnPrepared 0, PartiallyPrepared 1, Prepared 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>齐套风险</summary>
public enum ApsInventoryRiskStatus
{
    [Description("未齐套")] UnPrepared,
    [Description("部分齐套")] PartiallyPrepared,
    [Description("已齐套")] Prepared,
}
