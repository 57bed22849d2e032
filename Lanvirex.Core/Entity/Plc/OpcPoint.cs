/*
 * Lists one point of a piece of equipment: the equipment code, the point code and the point type.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC设备点位：设备的一个点位（点位编码与点位类型）
/// </summary>
[SugarTable("Opc_Point", "OPC设备点位")]
public class OpcPoint
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "设备编码", Length = 64)]
    public string EquipmentNumber { get; set; }

    /// <summary>
    /// Uses the same 256-character limit as the point code in OpcData and OpcChangeEvent.
    /// </summary>
    [SugarColumn(ColumnDescription = "点位编码", Length = 256)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "点位类型")]
    public DataPointType Point { get; set; }
}
