namespace Lanvirex.Core.Enum;

public enum QmInspectPlanStatus
{
    Enable,
    TEMPORARY,
    INFORCE,
    Invalid,
}
