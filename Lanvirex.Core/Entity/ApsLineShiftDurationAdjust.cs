/*
 * Each row sets a replacement shift length in hours for one line between BeginDate and EndDate,
 * and Line is loaded from LineId by navigation.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>产线班次时长调整：在日期区间内改用另一班次时长</summary>
[SugarTable(null, "产线班次时长调整")]
public class ApsLineShiftDurationAdjust : BdEntityBase
{
    public long LineId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(LineId))]
    public PrdLine Line { get; set; }
    public DateTime BeginDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>班次时长（小时）</summary>
    public decimal ShiftDuration { get; set; }
}
