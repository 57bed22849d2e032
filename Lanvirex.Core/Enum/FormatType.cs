namespace Lanvirex.Core.Enum;

public enum FormatType
{
}
