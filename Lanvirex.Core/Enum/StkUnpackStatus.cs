namespace Lanvirex.Core.Enum;

public enum StkUnpackStatus
{
    REVERSED,
}
