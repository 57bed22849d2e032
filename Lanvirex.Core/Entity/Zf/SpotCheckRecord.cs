/*
 * Maps a spot check record kept on a separate connection; the Tenant attribute makes SqlSugar
 * route the table by that ConfigId. Each row has a date, equipment, sample status, part number, a
 * pass flag and several sample codes.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum.Zf;
using SqlSugar;

namespace Lanvirex.Core.Entity.Zf;

/// <summary>
/// 设备点检记录（设备系统写入，在设备库 1300000000003）
/// </summary>
[SugarTable("Zf_SpotCheckRecord", "点检记录")]
[Tenant("1300000000003")]
public class SpotCheckRecord : EntityBase
{
    [SugarColumn(ColumnDescription = "点检日期", IsNullable = true)]
    public DateTime? Date { get; set; }

    [SugarColumn(ColumnDescription = "设备", IsNullable = true)]
    public ZfEquipment? Equipment { get; set; }

    [SugarColumn(ColumnDescription = "样件状态", IsNullable = true)]
    public ZfStatus? Status { get; set; }

    [SugarColumn(ColumnDescription = "料号", Length = 64, IsNullable = true)]
    public string PartNumber { get; set; }

    /// <summary>
    /// Non-nullable, so it reads false when never set.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否合格")]
    public bool IsSuccess { get; set; }

    /// <summary>
    /// All sample codes share one text column; this class does not fix the separator.
    /// </summary>
    [SugarColumn(ColumnDescription = "样件二维码(多个)", ColumnDataType = "text", IsNullable = true)]
    public string Barcodes { get; set; }
}
