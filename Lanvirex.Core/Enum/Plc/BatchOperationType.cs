namespace Lanvirex.Core.Enum.Plc;

public enum BatchOperationType
{
    Start,
    End,
    Cycle,
}
