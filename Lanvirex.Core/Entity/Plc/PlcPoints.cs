/*
 * Lists a point under an area (area code, point code and point type) with a plain long key.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// PLC点位：区域（设备）下的点位编码与点位类型
/// </summary>
[SugarTable("Plc_Points", "PLC点位")]
public class PlcPoints
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "区域编码", Length = 64)]
    public string AreaNumber { get; set; }

    /// <summary>
    /// Allows 128 characters, narrower than the 256 used for OPC point codes.
    /// </summary>
    [SugarColumn(ColumnDescription = "点位编码", Length = 128)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "点位类型")]
    public DataPointType DataType { get; set; }
}
