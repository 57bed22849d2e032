using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// Request to create empty containers; the Range attribute rejects counts below one.
/// </summary>
public class BdContainerBuildEmptyInput
{
    /// <summary>
    /// 编码规则Id
    /// </summary>
    public long CodeRuleId { get; set; }

    /// <summary>
    /// 创建容器数量
    /// </summary>
    [Range(1, Int32.MaxValue)]
    public int ContainerCount { get; set; }

    /// <summary>
    /// 装箱单号
    /// </summary>
    public string? ContainerNumber { get; set; }
}
