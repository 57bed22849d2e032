namespace Lanvirex.Core.Enum;

public enum ExpUnit
{
    Day,
    Month,
    Year,
    日,
    月,
    年,
}
