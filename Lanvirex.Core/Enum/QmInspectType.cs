/*
 * Full inspection is 0, the default, and sampling is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验方式</summary>
public enum QmInspectType
{
    [Description("全检")] Full,
    [Description("抽检")] Sampling,
}
