using Lanvirex.Core.Enum;


namespace Lanvirex.Application;

/// <summary>
/// 质量检验 - 不良处理信息
/// </summary>
public class QmInspectDeskDefectProcess
{
    /// <summary>
    /// 缺陷原因主键
    /// </summary>
    public long DefectReasonId { get; set; }

    /// <summary>
    /// 缺陷原因编号
    /// </summary>
    public string DefectReasonNumber { get; set; }

    /// <summary>
    /// 缺陷原因名称
    /// </summary>
    public string DefectReasonName { get; set; }

    /// <summary>
    /// 不良处理主键
    /// </summary>
    public long DefectProcessId { get; set; }
    
    /// <summary>
    /// 不良处理编号
    /// </summary>
    public string DefectProcessNumber { get; set; }

    /// <summary>
    /// 不良处理名称
    /// </summary>
    public string DefectProcessName { get; set; }
}
