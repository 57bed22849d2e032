namespace Lanvirex.Core.Enum;

public enum ApsMinutesCountType
{
    CycleTime,
}
