/*
 * Holds static data for a storage location: its production year and standard capacity.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// PLC库位静态数据（Modbus）：生产年份与标准容量
/// </summary>
[SugarTable("Plc_WhLoc_Static_Modbus", "PLC库位静态数据")]
public class Plc_WhLoc_Static_Modbus
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "生产年份")]
    public int BoundYear { get; set; }

    /// <summary>
    /// Nullable, so a location can have no capacity, while BoundYear always has a value.
    /// </summary>
    [SugarColumn(ColumnDescription = "标准容量", IsNullable = true)]
    public decimal? WineCapacity { get; set; }
}
