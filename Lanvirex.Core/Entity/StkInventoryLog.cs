/*
 * Logs changes to on-hand inventory quantity, tagged by InvLogType, and adds an optional source
 * area and location. The Rollback subclass moves rolled-back rows into a separate table with
 * identical columns.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存数量变动日志</summary>
[SugarTable(null, "库存日志")]
public class StkInventoryLog : StkInventoryLogBase
{
    public StkInvLogType InvLogType { get; set; }
    /// <summary>
    /// The source area and location are nullable, so a quantity change with no origin location can
    /// still be logged.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? SourceWhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SourceWhAreaId))]
    public BdWhArea SourceWhArea { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SourceWhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SourceWhLocId))]
    public BdWhLoc SourceWhLoc { get; set; }
}

/// <summary>已回滚的库存日志</summary>
[SugarTable(null, "库存日志（已回滚）")]
public class StkInventoryLogRollback : StkInventoryLog
{
}
