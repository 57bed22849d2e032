namespace Lanvirex.Core.Enum;

public enum PrdOperStatus
{
    已完结,
    已取消,
    未开始,
    NotStarted,
    Finished,
    Completed,
    Waiting,
}
