namespace Lanvirex.Core.Enum;

/// <summary>Display format of a list or edit column.</summary>
public enum FormatType
{
    Date,
    DateTime,
}
