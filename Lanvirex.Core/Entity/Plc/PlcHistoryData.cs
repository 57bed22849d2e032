/*
 * Holds either one historical point value for a piece of equipment, or a snapshot of report data
 * stored as JSON and tagged by type.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// PLC历史数据：设备点位的一个历史值（设备编码、点位编码、更新时间），或某类报表数据的一次快照（数据类型与 JSON）
/// </summary>
[SugarTable("Plc_HistoryData", "PLC历史数据")]
public class PlcHistoryData : EntityBase
{
    [SugarColumn(ColumnDescription = "设备编码", Length = 64, IsNullable = true)]
    public string EquipmentNumber { get; set; }

    [SugarColumn(ColumnDescription = "点位编码", Length = 128, IsNullable = true)]
    public string PointNumber { get; set; }

    /// <summary>
    /// Non-nullable, so both kinds of row carry a time.
    /// </summary>
    [SugarColumn(ColumnDescription = "更新时间")]
    public DateTime UpdationTime { get; set; }

    /// <summary>
    /// Free text rather than an enum, unlike the point types elsewhere.
    /// </summary>
    [SugarColumn(ColumnDescription = "数据类型", Length = 128, IsNullable = true)]
    public string DataType { get; set; }

    [SugarColumn(ColumnDescription = "数据", ColumnDataType = "text", IsNullable = true)]
    public string Data { get; set; }
}
