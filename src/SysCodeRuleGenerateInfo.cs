using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 编码规则生成输出结果
/// </summary>
public class SysCodeRuleGenerateInfo
{

    /// <summary>
    /// 生成的String格式编号.
    /// </summary>
    public string GenerateNo { get; set; }

    /// <summary>
    /// 当前流水号.
    /// </summary>
    public decimal SerialNo { get; set; }

    /// <summary>
    /// 格式化后当前流水号.
    /// </summary>
    public string FormatSerialNo { get; set; }

    /// <summary>
    /// 编码规则实体.
    /// </summary>
    public SysCodeRule CodeRule { get; set; }
}
