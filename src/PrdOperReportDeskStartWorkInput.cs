namespace Lanvirex.Application;

/// <summary>
/// 生产订单开工报工参数
/// </summary>
public class PrdOperReportDeskStartWorkInput
{
    /// <summary>
    /// 开工时间
    /// </summary>
    public DateTime StartTime { get; set; }
    /// <summary>
    /// 开工报工信息
    /// </summary>

    public List<PrdOperReportDeskStartWorkInfo> StartWorkInfos { get; set; } = new List<PrdOperReportDeskStartWorkInfo>();
}
