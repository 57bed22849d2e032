namespace Lanvirex.Core.Enum;

public enum RoundType
{
}
