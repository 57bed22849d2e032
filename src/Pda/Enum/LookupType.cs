namespace Lanvirex.Application.Pda.Enum;

public enum LookupType
{
    basic,
}
