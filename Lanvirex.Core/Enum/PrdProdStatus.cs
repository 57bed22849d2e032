/*
 * Four production states with implicit values 0 to 3 in declaration order.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>生产状态</summary>
public enum PrdProdStatus
{
    [Description("计划")] 计划,
    [Description("已下达")] 已下达,
    [Description("已完工")] 已完工,
    [Description("强制关闭")] 强制关闭,
}
