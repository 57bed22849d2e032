/*
 * Draft daily line allocation with the same quantity and time fields as ApsMiEntry. Its ApsMiId
 * points at an ApsTempMi, it adds a Color string for the Gantt bar, and it has no requirement
 * navigation.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>预排程明细</summary>
[SugarTable(null, "预排程明细")]
public class ApsTempMiEntry : EntityTenant
{
    public long ApsMiId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ApsMiId))]
    public ApsTempMi ApsMi { get; set; }
    public long LineId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(LineId))]
    public PrdLine Line { get; set; }
    public DateTime Date { get; set; }
    public int Qty { get; set; }
    public int WorkingQty { get; set; }
    public int WorkingMinutes { get; set; }
    public int TotalWorkingMinutes { get; set; }
    public decimal JobSwitchTime { get; set; }
    public decimal FinishQty { get; set; }
    /// <summary>甘特图颜色</summary>
    public string Color { get; set; }
}
