/*
 * Maps the Plc_Area_EquipmentData table: each row holds one device with its area code, device
 * code, name and location name.
 */
namespace Lanvirex.Application;

/// <summary>
/// PLC区域设备：区域下的设备（酒罐）编码、名称与库区名称
/// </summary>
[SugarTable("Plc_Area_EquipmentData", "PLC区域设备")]
public class Plc_Area_EquipmentData
{
    /// <summary>
    /// Primary key, not marked as identity, so the value is assigned before insert.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "区域编码", Length = 64, IsNullable = true)]
    public string AreaNumber { get; set; }

    /// <summary>
    /// Of the text columns, only the device code is not nullable.
    /// </summary>
    [SugarColumn(ColumnDescription = "设备编码", Length = 64)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "设备名称", Length = 256, IsNullable = true)]
    public string Name { get; set; }

    [SugarColumn(ColumnDescription = "库区名称", Length = 256, IsNullable = true)]
    public string WhLocName { get; set; }
}
