namespace Lanvirex.Application;

/// <summary>
/// 条码表输入参数
/// </summary>
public class BarBarcodeCodeRuleInput : BasePageInput
{
    /// <summary>
    /// 功能标识
    /// </summary>
    public string FuncKey { get; set; }
}
