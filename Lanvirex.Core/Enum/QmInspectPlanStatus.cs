/*
 * Enable and INFORCE both hold 0, TEMPORARY is 1, and Invalid is set to 3.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验方案状态</summary>
public enum QmInspectPlanStatus
{
    [Description("启用")] Enable,
    [Description("临时")] TEMPORARY,
    [Description("生效")] INFORCE = Enable,
    [Description("失效")] Invalid = 3,
}
