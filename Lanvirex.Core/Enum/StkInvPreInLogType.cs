/*
 * Pre-in log kinds 0 to 4. Some names match StkInvLockLogType members but carry other numbers:
 * TaskAllocate is 3 here and 6 there.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>库存预入日志类型</summary>
public enum StkInvPreInLogType
{
    [Description("出库审核")]
    StkOutStockAudit,
    [Description("入库")]
    Un_InStock,
    [Description("任务手动关闭")]
    TaskEntryManualClose,
    [Description("任务分配预入")]
    TaskAllocate,
    [Description("调拨")]
    Un_Transfer,
}
