namespace Lanvirex.Core.Enum.Plc;

public enum OpcDataType
{
    InOutStock,
    Float,
    Int,
    String,
    Boolean,
    Real,
    Bool,
    Integer,
    NUMERIC,
    BOOL,
    ENUM,
}
