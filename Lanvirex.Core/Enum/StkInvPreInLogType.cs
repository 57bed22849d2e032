namespace Lanvirex.Core.Enum;

public enum StkInvPreInLogType
{
    StkOutStockAudit,
    Un_InStock,
}
