namespace Lanvirex.Core.Enum;

/// <summary>Kind of value shown in a list column.</summary>
public enum FieldDataType
{
    String,
    Number,
    Date,
    Boolean,
    Enum,
}
