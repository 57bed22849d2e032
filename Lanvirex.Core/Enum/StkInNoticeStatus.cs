namespace Lanvirex.Core.Enum;

public enum StkInNoticeStatus
{
    New,
    All,
    Part,
    PendingReceive,
    待入库,
    AuditPass,
}
