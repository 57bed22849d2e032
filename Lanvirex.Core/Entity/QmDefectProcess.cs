/*
 * A handling measure defined under a defect reason; DefectReasonId is required, so every measure
 * belongs to exactly one reason.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>不良原因的处理措施</summary>
[SugarTable(null, "不良处理措施")]
public class QmDefectProcess : BdEntityBase
{
    public long DefectReasonId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DefectReasonId))]
    public QmDefectReason DefectReason { get; set; }
}
