namespace Lanvirex.Core.Enum;

public enum UnitType
{
    Basic,
}
