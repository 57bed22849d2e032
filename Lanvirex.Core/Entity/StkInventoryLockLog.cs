/*
 * Logs changes to locked inventory quantity, tagged by InvLockLogType. The Rollback subclass keeps
 * rolled-back rows with the same columns in a table of its own.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存锁定日志</summary>
[SugarTable(null, "库存锁定日志")]
public class StkInventoryLockLog : StkInventoryLogBase
{
    public StkInvLockLogType InvLockLogType { get; set; }
}

/// <summary>已回滚的库存锁定日志</summary>
[SugarTable(null, "库存锁定日志（已回滚）")]
public class StkInventoryLockLogRollback : StkInventoryLockLog
{
}
