using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// LocalBillLink字段匹配
/// </summary>
public class LocalBillLinkMapping
{
    /// <summary>
    /// 本地开单字段名称
    /// </summary>
    public string LocalBillFiledName { get; set; }
    
    /// <summary>
    /// 扫描逻辑字段名称
    /// </summary>
    public string ScanFiledName { get; set; }
    
    /// <summary>
    /// 扫描数据类型：当LocalBillFiledName 表示为单据明细时需要指定是表头还是表体，不需要是表头或单据对象
    /// </summary>
    public LocalBillLinkMappingScanType ScanType { get; set; }
    
    /// <summary>
    /// 为空时赋值默认值
    /// </summary>
    public object DefaultValue { get; set; }
}
