namespace Lanvirex.Core.Enum;

public enum PrintStatus
{
    未打印,
}
