using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// 相加聚合计算类型配置
/// </summary>
public class LocalBillCalcFieldMapping
{
    /// <summary>
    /// 本地单据字段
    /// </summary>
    public string LocalBillFiledName { get; set; }

    /// <summary>
    /// 计算类型
    /// </summary>
    public LocalBillCalcType CalcType { get; set; }

    /// <summary>
    /// CalcType为Sum 时，聚合的字段名（逻辑字段）
    /// </summary>
    public string GroupKey { get; set; }
}
