using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 生产订单完工报工参数
/// </summary>
public class PrdOperReportDeskFinishWorkInput
{
    /// <summary>
    /// 完工报工人id
    /// </summary>
    public long ReportEmpId { get; set; }
    /// <summary>
    /// 完工报工信息
    /// </summary>
    public List<PrdOperProcessFinishWorkInfo> FinishWorkInfos { get; set; } = new List<PrdOperProcessFinishWorkInfo>();

    /// <summary>
    /// 功能标识
    /// </summary>
    public string FuncKey { get; set; }
}
