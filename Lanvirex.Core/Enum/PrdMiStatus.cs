namespace Lanvirex.Core.Enum;

public enum PrdMiStatus
{
    已完结,
    未生产,
    NotStarted,
}
