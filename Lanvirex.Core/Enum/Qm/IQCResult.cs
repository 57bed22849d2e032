namespace Lanvirex.Core.Enum.Qm;

public enum IQCResult
{
    OK,
    NG,
    Retest,
    MiDle,
    MRB,
    Return,
    Receive,
    ToBeConfirmed,
    TBD,
}
