/*
 * Maps an image URL from a process execution, tied to both a process record and one of its log
 * rows, on the equipment database connection.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Lannolia;

/// <summary>
/// 设备流程执行图片(耐世特)（设备系统写入，在设备库 1300000000003）
/// </summary>
[SugarTable("Lannolia_ProcessRecordImage", "设备流程执行图片(耐世特)")]
[Tenant("1300000000003")]
public class LannoliaProcessRecordImage : EntityBase
{
    [SugarColumn(ColumnDescription = "流程记录Id")]
    public long ProcessRecordId { get; set; }

    [SugarColumn(ColumnDescription = "流程记录日志Id")]
    public long ProcessRecordLogId { get; set; }

    [SugarColumn(ColumnDescription = "图片地址", Length = 512, IsNullable = true)]
    public string Url { get; set; }
}
