namespace Lanvirex.Application;

/// <summary>
/// 构建空垛码入参
/// </summary>
public class BuildEmptyLimitInput
{
    /// <summary>
    /// 编码规则
    /// </summary>
    public long CodeRuleId { get; set; }

    /// <summary>
    /// 存货数量
    /// </summary>
    public decimal QtyLimit { get; set; }

    /// <summary>
    /// 生成空垛码数量
    /// </summary>
    [Range(1, int.MaxValue)]
    public int PackageCount { get; set; }

    /// <summary>
    /// 材料主键
    /// </summary>
    public string MaterialId { get; set; }

    /// <summary>
    /// 材料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 材料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }
}
