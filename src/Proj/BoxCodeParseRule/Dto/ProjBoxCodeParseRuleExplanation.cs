namespace Lanvirex.Application.Proj.BoxCodeParseRule.Dto;

/// <summary>
/// 客户箱码解析解释结果
/// </summary>
public class ProjBoxCodeParseRuleExplanation
{
    /// <summary>
    ///     外箱条码解释结果
    /// </summary>
    public ProjBoxCodeParseRuleBox? OutBox { get; set; }

    /// <summary>
    ///      内箱条码解释结果
    /// </summary>
    public ProjBoxCodeParseRuleBox? InnerBox { get; set; }
}

/// <summary>
/// 客户箱码解析解释批次
/// </summary>
public class ProjBoxCodeParseRuleBox
{
    /// <summary>
    /// 箱码
    /// </summary>
    public string? Code { get; set; }

    /// <summary>
    ///     客户物料编码
    /// </summary>
    public string? CustomMaterialNumber { get; set; }

    /// <summary>
    ///     数量
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>
    ///     数量单位
    /// </summary>
    public string? UnitName { get; set; }

    /// <summary>
    /// 助记码
    /// </summary>
    public string? MnemonicCode { get; set; }
}
