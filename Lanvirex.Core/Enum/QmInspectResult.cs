namespace Lanvirex.Core.Enum;

public enum QmInspectResult
{
    NotFault,
    OK,
    InspectFail,
}
