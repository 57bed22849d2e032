/*
 * A defect reason grouped under one required defect type, reachable through the DefectType
 * navigation.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>不良原因</summary>
[SugarTable(null, "不良原因")]
public class QmDefectReason : BdEntityBase
{
    public long DefectTypeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DefectTypeId))]
    public QmDefectReasonType DefectType { get; set; }
}
