using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 生产订单首检报工参数
/// </summary>
public class PrdOperReportDeskFirstInspectInput
{
    /// <summary>
    /// 首检报工信息
    /// </summary>
    public List<PrdOperProcessFirstInspectInfo> FirstInspectInfos { get; set; } = new List<PrdOperProcessFirstInspectInfo>();
}
