/*
 * Logs a handheld bill that saved successfully: transaction, source and target bill types, the
 * created target bill id and number, the result, and three spare columns.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Pda.Erp;

/// <summary>
/// 手持端提交成功的单据日志(源单, 目标单)
/// </summary>
[SugarTable(null, "Pda单据保存日志")]
public class PdaSaveBillLog : EntityBase
{
    public long TranId { get; set; }

    [SugarColumn(IsNullable = true)]
    public string SourceKey { get; set; }

    [SugarColumn(IsNullable = true)]
    public string TargetKey { get; set; }

    [SugarColumn(IsNullable = true)]
    public string TargetBillId { get; set; }

    [SugarColumn(IsNullable = true)]
    public string TargetBillNo { get; set; }

    /// <summary>
    /// Only this column is unbounded text; the other strings here set no length.
    /// </summary>
    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string Result { get; set; }

    [SugarColumn(IsNullable = true)]
    public string Extra1 { get; set; }

    [SugarColumn(IsNullable = true)]
    public string Extra2 { get; set; }

    [SugarColumn(IsNullable = true)]
    public string Extra3 { get; set; }
}
