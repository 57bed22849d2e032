/*
 * Logs changes to frozen inventory quantity, tagged by InvFreezeLogType. The Rollback subclass
 * keeps rolled-back rows with the same columns in its own table.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存冻结日志</summary>
[SugarTable(null, "库存冻结日志")]
public class StkInventoryFreezeLog : StkInventoryLogBase
{
    public StkInvFreezeLogType InvFreezeLogType { get; set; }
}

/// <summary>已回滚的库存冻结日志</summary>
[SugarTable(null, "库存冻结日志（已回滚）")]
public class StkInventoryFreezeLogRollback : StkInventoryFreezeLog
{
}
