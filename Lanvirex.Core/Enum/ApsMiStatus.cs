namespace Lanvirex.Core.Enum;

public enum ApsMiStatus
{
    NotSchedule,
    预安排,
}
