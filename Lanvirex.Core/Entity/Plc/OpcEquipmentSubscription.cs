/*
 * Lists each equipment code that subscribes to OPC points, keyed by a plain long Id.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC设备订阅：订阅了点位的设备
/// </summary>
[SugarTable("Opc_EquipmentSubscription", "OPC设备订阅")]
public class OpcEquipmentSubscription
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "设备编码", Length = 64)]
    public string EquipmentNumber { get; set; }
}
