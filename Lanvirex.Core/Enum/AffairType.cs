/*
 * Implicit values: In is 0 and Out 1, so reordering changes them.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>组装拆卸单事务类型</summary>
public enum AffairType
{
    [Description("组装")]
    In,
    [Description("拆卸")]
    Out,
}
