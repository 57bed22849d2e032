namespace Lanvirex.Core.Enum;

public enum PrdMiType
{
    认知单,
}
