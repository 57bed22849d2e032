/*
 * One allocation of a scheduled order to a line on one date, pointing back to its ApsMi through
 * ApsMiId, with Line loaded from LineId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>排程明细：某产线某日排的数量</summary>
[SugarTable(null, "排程明细")]
public class ApsMiEntry : EntityTenant
{
    public long ApsMiId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ApsMiId))]
    public ApsMi ApsMi { get; set; }
    public long LineId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(LineId))]
    public PrdLine Line { get; set; }
    public DateTime Date { get; set; }
    public int Qty { get; set; }
    public int WorkingQty { get; set; }
    /// <summary>单件工时（分钟）</summary>
    public int WorkingMinutes { get; set; }
    public int TotalWorkingMinutes { get; set; }
    /// <summary>作业切换时间（分钟）</summary>
    public decimal JobSwitchTime { get; set; }
    /// <summary>
    /// Decimal, while the planned Qty and WorkingQty are integers.
    /// </summary>
    public decimal FinishQty { get; set; }
    /// <summary>
    /// Loads the ApsMiEntryRequire rows whose ApsMiEntryId equals this entry's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(ApsMiEntryRequire.ApsMiEntryId))]
    public List<ApsMiEntryRequire> ApsMiEntryRequires { get; set; }
}
