/*
 * Defines a spot check sample as base data carrying its barcode, part number, equipment,
 * inspection notes and status. It has no Tenant attribute, so it is not routed to the spot check
 * records' connection.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Zf;
using SqlSugar;

namespace Lanvirex.Core.Entity.Zf;

/// <summary>
/// 点检样件：编码与名称等于二维码
/// </summary>
[SugarTable("Zf_SpotCheckSample", "点检样件")]
public class ZfSpotCheckSample : BdEntityBase
{
    [SugarColumn(ColumnDescription = "二维码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "料号", Length = 64, IsNullable = true)]
    public string PartNumber { get; set; }

    [SugarColumn(ColumnDescription = "设备", IsNullable = true)]
    public ZfEquipment? Equipment { get; set; }

    [SugarColumn(ColumnDescription = "检测说明", Length = 512, IsNullable = true)]
    public string InspectionDescription { get; set; }

    [SugarColumn(ColumnDescription = "样件状态", IsNullable = true)]
    public ZfStatus? Status { get; set; }
}
