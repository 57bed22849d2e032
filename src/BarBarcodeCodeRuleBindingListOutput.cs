namespace Lanvirex.Application;

/// <summary>
/// One binding row per function and field; CodeRuleId carries the "codeRuleId_" prefix instead of
/// the raw id.
/// </summary>
public class BarBarcodeCodeRuleBindingListOutput
{
    /// <summary>
    /// 单据编码号/内码id
    /// </summary>
    public string PropertyName { get; set; }

    /// <summary>
    /// 方案id
    /// </summary>
    public string CodeRuleId { get; set; }

    /// <summary>
    /// 方案编码
    /// </summary>
    public string CodeRuleNumber { get; set; }

    /// <summary>
    /// 方案名称
    /// </summary>
    public string CodeRuleName { get; set; }

    /// <summary>
    /// 是否是默认条码规则
    /// </summary>
    public bool IsDefault { get; set; }
}
