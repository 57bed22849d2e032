/*
 * Stores one collected OPC node value per row, split into one table per day. The value sits in the
 * column that matches its type, and Value reads whichever column is filled.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC采集数据：一次采集的一个节点值，按天分表；值按类型写在数值/整数/布尔/字符串列
/// </summary>
[SplitTable(SplitType.Day)]
[SugarTable("opc_data_{year}{month}{day}", "OPC采集数据")]
public class OpcData
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "点位编码", Length = 256)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "值类型")]
    public OpcDataType DataType { get; set; }

    [SugarColumn(ColumnDescription = "点位类型")]
    public DataPointType DataPointType { get; set; }

    [SugarColumn(ColumnDescription = "数值", IsNullable = true)]
    public decimal? NumericValue { get; set; }

    [SugarColumn(ColumnDescription = "整数值", IsNullable = true)]
    public int? IntegerValue { get; set; }

    [SugarColumn(ColumnDescription = "布尔值", IsNullable = true)]
    public bool? BooleanValue { get; set; }

    [SugarColumn(ColumnDescription = "字符串值", Length = 1024, IsNullable = true)]
    public string StringValue { get; set; }

    [SugarColumn(ColumnDescription = "采集时间")]
    public DateTime CollectTime { get; set; }

    /// <summary>
    /// This is the split key: its year, month and day fill the table name placeholders, so a query
    /// across several days spans several tables.
    /// </summary>
    [SplitField]
    [SugarColumn(ColumnDescription = "创建时间")]
    public DateTime CreateTime { get; set; }

    private decimal? value;

    /// <summary>点位值：数值、整数，或布尔的 1/0；可另行赋值</summary>
    [SugarColumn(IsIgnore = true)]
    public decimal? Value
    {
        // The getter tries, in order, the assigned value, then NumericValue, then IntegerValue,
        // then BooleanValue as 1 or 0. For example, only IntegerValue 5 gives 5, only BooleanValue
        // true gives 1, and nothing set gives null.
        get => value ?? NumericValue ?? IntegerValue ?? (BooleanValue.HasValue ? (BooleanValue.Value ? 1 : 0) : null);
        // Assigning null drops the override and restores the derived value.
        set => this.value = value;
    }

    /// <summary>采集时间（旧名）</summary>
    [SugarColumn(IsIgnore = true)]
    public DateTime Timestamp => CollectTime;
}
