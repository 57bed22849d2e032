/*
 * Configures one OPC node to read: its value type, its point type, and the equipment it belongs
 * to.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC数据配置：一个 OPC 节点（编码即节点 Id），其值类型、点位类型与所属设备；未禁用的节点由采集服务定期读取
/// </summary>
[SugarTable("Opc_DataSetting", "OPC数据配置")]
public class OpcDataSetting : BdEntityBase
{
    [SugarColumn(ColumnDescription = "设备Id", IsNullable = true)]
    public long? EquipmentId { get; set; }

    /// <summary>
    /// Loaded only when requested; it stays null when EquipmentId is null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(EquipmentId))]
    public EngEquipment Equipment { get; set; }

    [SugarColumn(ColumnDescription = "点位类型")]
    public DataPointType DataPointType { get; set; }

    [SugarColumn(ColumnDescription = "值类型")]
    public OpcDataType DataType { get; set; }
}
