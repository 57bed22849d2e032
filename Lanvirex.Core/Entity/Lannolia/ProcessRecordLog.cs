/*
 * Maps one logged run of a process step on the equipment connection: barcode, line, step, pass
 * result, measurement JSON, and whether it was sent back to the ERP.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Lannolia;

/// <summary>
/// 设备流程执行日志（设备系统写入，在设备库 1300000000003）
/// </summary>
[SugarTable("Zf_ProcessRecordLog", "设备流程执行日志")]
[Tenant("1300000000003")]
public class ProcessRecordLog : EntityBase
{
    /// <summary>
    /// Parent process record; image rows point at this log by their ProcessRecordLogId.
    /// </summary>
    [SugarColumn(ColumnDescription = "流程记录Id")]
    public long ProcessRecordId { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "产线", Length = 64, IsNullable = true)]
    public string PrdLine { get; set; }

    [SugarColumn(ColumnDescription = "工序", Length = 64, IsNullable = true)]
    public string ProcessName { get; set; }

    [SugarColumn(ColumnDescription = "是否合格", IsNullable = true)]
    public bool? IsSuccess { get; set; }

    /// <summary>
    /// Unbounded text that this entity does not parse.
    /// </summary>
    [SugarColumn(ColumnDescription = "检测数据(JSON)", ColumnDataType = "text", IsNullable = true)]
    public string Data { get; set; }

    /// <summary>
    /// Non-nullable, so new rows start as not sent.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否已回传ERP")]
    public bool UploadFlag { get; set; }
}
