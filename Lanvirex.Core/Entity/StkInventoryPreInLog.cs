/*
 * Logs changes to pre-in (in-transit) quantity, tagged by InvPreInLogType. The Rollback subclass
 * stores rolled-back rows with identical columns in its own table.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存预入（在途）日志</summary>
[SugarTable(null, "库存预入日志")]
public class StkInventoryPreInLog : StkInventoryLogBase
{
    public StkInvPreInLogType InvPreInLogType { get; set; }
}

/// <summary>已回滚的库存预入日志</summary>
[SugarTable(null, "库存预入日志（已回滚）")]
public class StkInventoryPreInLogRollback : StkInventoryPreInLog
{
}
