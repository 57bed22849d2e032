/*
 * Records one pushed bill per row: the push setting and external system used, the local bill and
 * the target bill it became, success, and the raw request and reply as text.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>外部系统推送日志：每张单据一行</summary>
[SugarTable(null, "外部系统推送日志")]
public class EsSyncPushLog : EntityTenant
{
    /// <summary>
    /// Together with EsType, this identifies the push setting that produced the row.
    /// </summary>
    [SugarColumn(ColumnDescription = "设置编码", Length = 64, IsNullable = true)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "外部系统类型", Length = 64, IsNullable = true)]
    public string EsType { get; set; }

    [SugarColumn(ColumnDescription = "外部业务对象标识", Length = 256, IsNullable = true)]
    public string BizKey { get; set; }

    [SugarColumn(ColumnDescription = "单号", Length = 128, IsNullable = true)]
    public string BillNo { get; set; }

    /// <summary>
    /// TargetBillId and TargetBillNo are both nullable, so a row can have neither.
    /// </summary>
    [SugarColumn(ColumnDescription = "目标单据Id", Length = 128, IsNullable = true)]
    public string TargetBillId { get; set; }

    [SugarColumn(ColumnDescription = "目标单号", Length = 128, IsNullable = true)]
    public string TargetBillNo { get; set; }

    /// <summary>
    /// This flag is non-nullable, so each row is either a success or a failure.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否成功")]
    public bool IsSuccess { get; set; }

    [SugarColumn(ColumnDescription = "消息", ColumnDataType = "text", IsNullable = true)]
    public string Message { get; set; }

    [SugarColumn(ColumnDescription = "参数", ColumnDataType = "text", IsNullable = true)]
    public string Param { get; set; }

    [SugarColumn(ColumnDescription = "结果", ColumnDataType = "text", IsNullable = true)]
    public string Result { get; set; }
}
