using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Interface;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// 条线链接条件
/// </summary>
public class LocalBillFilter
{
    /// <summary>
    /// 筛选字段类型
    /// </summary>
    public LocalBillLinkMappingScanType ScanType { get; set; }

    /// <summary>
    /// 筛选字段名
    /// </summary>
    public string ScanFiledName { get; set; }

    /// <summary>
    /// 筛选条件
    /// </summary>
    public LocalBillFilterCondition Condition { get; set; }

    /// <summary>
    /// 筛选值
    /// </summary>
    public object Value { get; set; }
}
