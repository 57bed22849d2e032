namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// OPC点位值类型：决定 OpcData 的值写在哪一列（数值 NumericValue、布尔 BooleanValue、枚举/整数 IntegerValue、其它 StringValue）。
/// 同一类型在各报表里有几个名称（NUMERIC/Float/Real 等），取相同的值。
/// </summary>
public enum OpcDataType
{
    NUMERIC = 0,
    Float = NUMERIC,
    Real = NUMERIC,
    BOOL = 1,
    Boolean = BOOL,
    Bool = BOOL,
    ENUM = 2,
    Int = ENUM,
    Integer = ENUM,
    String = 3,
    /// <summary>出入库流量计（累计读数）</summary>
    InOutStock = 4,
}
