/*
 * Lock log kinds 0 to 7 in declaration order. The Description tells whether an event locks or
 * unlocks: StkOutStockAuditLock (1) locks, while StkOutStockAudit (0) unlocks.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>库存锁定日志类型</summary>
public enum StkInvLockLogType
{
    [Description("出库审核解锁")]
    StkOutStockAudit,
    [Description("出库审核锁定")]
    StkOutStockAuditLock,
    [Description("出库发运解锁")]
    StkOutStockShip,
    [Description("入库解锁")]
    Un_InStock,
    [Description("任务手动关闭")]
    TaskEntryManualClose,
    [Description("手工解除")]
    手工解除,
    [Description("任务分配锁定")]
    TaskAllocate,
    [Description("调拨解锁")]
    Un_Transfer,
}
