/*
 * Maps the Opc_EquipmentChange table to an Id-keyed row holding an equipment's code and name.
 */
namespace Lanvirex.Application;

/// <summary>
/// OPC设备变动：点位有变动的设备（编码与名称），报表从它关联订阅与点位
/// </summary>
[SugarTable("Opc_EquipmentChange", "OPC设备变动")]
public class OpcEquipmentChangeOutput
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "设备编码", Length = 64)]
    public string EquipmentNumber { get; set; }

    /// <summary>
    /// The name is the only column declared nullable.
    /// </summary>
    [SugarColumn(ColumnDescription = "设备名称", Length = 256, IsNullable = true)]
    public string EquipmentName { get; set; }
}
