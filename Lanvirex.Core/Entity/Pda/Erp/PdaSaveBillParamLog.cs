/*
 * Logs each attempt to save a handheld bill into the ERP, with the parameters sent, the reply, the
 * outcome, and who made the attempt.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Pda.Erp;

/// <summary>
/// 手持端单据保存到 Erp 的参数日志
/// </summary>
[SugarTable(null, "Pda单据保存参数日志")]
public class PdaSaveBillParamLog : EntityBaseId
{
    /// <summary>事务</summary>
    public long TranId { get; set; }

    /// <summary>源单类型</summary>
    [SugarColumn(IsNullable = true)]
    public string SourceKey { get; set; }

    /// <summary>目标单类型</summary>
    [SugarColumn(IsNullable = true)]
    public string TargetKey { get; set; }

    /// <summary>
    /// Nullable, so a row can lack a target bill id.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public string TargetBillId { get; set; }

    [SugarColumn(IsNullable = true)]
    public string TargetBillNo { get; set; }

    /// <summary>保存参数</summary>
    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string Param { get; set; }

    /// <summary>保存结果</summary>
    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string Result { get; set; }

    /// <summary>
    /// Separates failed attempts from successful ones within this log.
    /// </summary>
    public bool IsSuccess { get; set; }

    [SugarColumn(IsNullable = true)]
    public string Extra1 { get; set; }

    [SugarColumn(IsNullable = true)]
    public string Extra2 { get; set; }

    [SugarColumn(IsNullable = true)]
    public string Extra3 { get; set; }

    /// <summary>
    /// Non-nullable; if it is never set it holds DateTime's default value.
    /// </summary>
    public DateTime CreateTime { get; set; }

    /// <summary>
    /// Zero if unset.
    /// </summary>
    public long CreateUserId { get; set; }

    [SugarColumn(IsNullable = true)]
    public string CreateUserName { get; set; }
}
