using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// 计算类型（聚合、累加）
/// </summary>
public class LocalBillQtyCalcMapping
{
    /// <summary>
    /// 列表框字段配置
    /// </summary>
    public List<LocalBillCalcFieldMapping> CalcFieldNames { get; set; }

    /// <summary>
    /// 被计算字段名（聚合后回写字段名）
    /// </summary>
    public string ScanFiledName { get; set; }

    /// <summary>
    /// 当为聚合计算时被计算字段属性，1：表体，0：源单
    /// </summary>
    public LocalBillLinkMappingScanType ScanType { get; set; }
}
