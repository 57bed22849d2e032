namespace Lanvirex.Application;

/// <summary>
/// 条码表输出参数
/// </summary>
public class BarBarcodeCodeRuleOutput
{
    /// <summary>
    /// ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 属性名
    /// </summary>
    public string PropertyName { get; set; }

    /// <summary>
    /// 编码规则编码
    /// </summary>
    public string CodeRuleNumber { get; set; }

    /// <summary>
    /// 编码规则名称
    /// </summary>
    public string CodeRuleName { get; set; }

    /// <summary>
    /// 是否可取消自动赋值
    /// </summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime? CreateTime { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    public DateTime? UpdateTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public string CreateUserName { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>
    public string UpdateUserName { get; set; }
}
