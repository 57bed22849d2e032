namespace Lanvirex.Core.Enum;

public enum FieldDataType
{
    String,
}
