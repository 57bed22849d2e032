using Lanvirex.Core.Enum;


namespace Lanvirex.Application;

/// <summary>
/// 质量检验 - 检验项目子项信息
/// </summary>
public class QmInspectDeskInspectChildItemInfo
{
    /// <summary>
    /// 检验项目子表主键
    /// </summary>
    public long InspectItemEntryId { get; set; }
    
    /// <summary>
    /// 检验子项
    /// </summary>
    public string InspectChildItem { get; set; }
    
    /// <summary>
    /// 检验方法
    /// </summary>
    public string InspectMethod { get; set; }
    
    /// <summary>
    /// 检验标准值
    /// </summary>
    public string InspectStdValue { get; set; }
    
    /// <summary>
    /// 数据类型
    /// </summary>
    public QmInspectDataInputType? DataInputType { get; set; }

    /// <summary>
    /// 检验浮动值
    /// </summary>
    public string InspectFloatValue { get; set; }
    
    /// <summary>
    /// 特殊标记
    /// </summary>
    public bool? IsSpecial { get; set; } = false;
}
