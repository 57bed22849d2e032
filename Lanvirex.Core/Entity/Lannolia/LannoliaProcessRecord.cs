/*
 * Maps a process execution record written by equipment: barcode, production line, process step and
 * pass result. The Tenant attribute routes the table to a separate database connection.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Lannolia;

/// <summary>
/// 设备流程执行记录(耐世特)（设备系统写入，在设备库 1300000000003）
/// </summary>
[SugarTable("Lannolia_ProcessRecord", "设备流程执行记录(耐世特)")]
[Tenant("1300000000003")]
public class LannoliaProcessRecord : EntityBase
{
    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "产线", Length = 64, IsNullable = true)]
    public string PrdLine { get; set; }

    [SugarColumn(ColumnDescription = "工序", Length = 64, IsNullable = true)]
    public string ProcessName { get; set; }

    /// <summary>
    /// The result is nullable, so a record can be pass, fail or unset.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否合格", IsNullable = true)]
    public bool? IsSuccess { get; set; }
}
