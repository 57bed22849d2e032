namespace Lanvirex.Core.Enum;

public enum StkInNoticeEntryStatus
{
    All,
    Part,
    New,
    Finish,
    PendingReceive,
    待入库,
    InWaiting,
    NoArrive,
}
