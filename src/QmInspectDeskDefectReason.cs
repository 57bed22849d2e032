using Lanvirex.Core.Enum;

using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 质量检验 - 不良缺陷
/// </summary>
public class QmInspectDeskDefectReason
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
    /// 不良处理列表
    /// </summary>
    public List<QmInspectDeskDefectProcess> DefectProcesses { get; set; } = [];
}
