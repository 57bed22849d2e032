namespace Lanvirex.Core.Enum;

public enum StkInvLockLogType
{
    StkOutStockAudit,
    Un_InStock,
    StkOutStockAuditLock,
    StkOutStockShip,
    手工解除,
}
