namespace Lanvirex.Core.Enum;

public enum StkTaskEntryStatus
{
    ManualClosed,
    Finished,
    Executing,
    Unexec,
    Pending,
    Processing,
}
