using Lanvirex.Core.Enum;

using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 质量检验 - 检验项目信息
/// </summary>
public class QmInspectDeskInspectItemInfo
{
    /// <summary>
    /// 检验项目主键
    /// </summary>
    public long InspectItemId { get; set; }
    
    /// <summary>
    /// 检验项目编号
    /// </summary>
    public string InspectItemNumber { get; set; }
    
    /// <summary>
    /// 检验项目名称
    /// </summary>
    public string InspectItemName { get; set; }

    /// <summary>
    /// 检验项目子项信息列表
    /// </summary>
    public List<QmInspectDeskInspectChildItemInfo> InspectChildItemInfos { get; set; }
}
