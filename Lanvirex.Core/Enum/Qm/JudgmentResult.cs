namespace Lanvirex.Core.Enum.Qm;

public enum JudgmentResult
{
    OK,
    NG,
    MI,
    MA,
    CR,
}
