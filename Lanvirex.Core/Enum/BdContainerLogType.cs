/*
 * Bind is 0 and Unbind is 1, both set explicitly.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 容器日志类型
/// </summary>
public enum BdContainerLogType
{
    [Description("绑定")]
    Bind = 0,
    [Description("解绑")]
    Unbind = 1,
}
