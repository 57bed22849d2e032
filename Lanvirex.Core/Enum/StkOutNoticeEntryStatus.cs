namespace Lanvirex.Core.Enum;

public enum StkOutNoticeEntryStatus
{
    Finished,
    ShutOff,
    待出库,
    Create,
}
