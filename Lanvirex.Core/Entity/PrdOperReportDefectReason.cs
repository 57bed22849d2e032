/*
 * One defect reason attached to an operation report, resolved through a OneToOne navigation on
 * DefectReasonId.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序汇报单的不良原因</summary>
[SugarTable(null, "工序汇报不良原因")]
public class PrdOperReportDefectReason : EntryEntityBase
{
    public long DefectReasonId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DefectReasonId))]
    public QmDefectReason QmDefectReason { get; set; }
}
