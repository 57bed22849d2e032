namespace Lanvirex.Core.Enum;

public enum StkTaskStatus
{
    Unexec,
    Finished,
    Executing,
}
