namespace Lanvirex.Core.Enum.Qm;

public enum JudgeStatus
{
    WaitingProcess,
    Create,
}
