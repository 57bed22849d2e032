/*
 * Empty 0 is the default; InUse is 1.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 容器状态
/// </summary>
public enum BdContainerStatus
{
    [Description("空闲")]
    Empty = 0,
    [Description("使用中")]
    InUse = 1,
}
