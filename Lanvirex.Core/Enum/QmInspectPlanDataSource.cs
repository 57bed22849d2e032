/*
 * Inspection plan source: customer is 0 and internal is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验方案来源</summary>
public enum QmInspectPlanDataSource
{
    [Description("客户")] Customer,
    [Description("内部")] Inner,
}
