using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application.Proj.BoxCodeParseRule.Dto;

/// <summary>
/// 解释客户箱码
/// </summary>
public class ProjBoxCodeParseRuleExplanationBoxCodeInput
{
    /// <summary>
    /// 筛选主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    ///     箱码
    /// </summary>
    public string? Code { get; set; }

    /// <summary>
    /// 指定的外箱或内箱, 不传则根据条码内部判断
    /// </summary>
    public BoxCodeType? BoxCodeType { get; set; }

    /// <summary>
    ///    客户箱码解析规则配置
    /// </summary>
    public ProjBoxCodeParseRule? Rule { get; set; }
}
