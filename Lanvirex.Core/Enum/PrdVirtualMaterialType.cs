/*
 * Material is ordinary (0) or virtual (1) by declaration order.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>虚拟件类型</summary>
public enum PrdVirtualMaterialType
{
    [Description("普通件")] 普通件,
    [Description("虚拟件")] 虚拟件,
}
