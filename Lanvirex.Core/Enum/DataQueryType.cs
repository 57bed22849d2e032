namespace Lanvirex.Core.Enum;

public enum DataQueryType
{
}
