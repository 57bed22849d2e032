/*
 * Logs the audit of a bill submitted from a handheld: its transaction, target bill type, the
 * audited bill id, the result text, and three spare columns.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Pda.Erp;

/// <summary>
/// 手持端提交的单据的审核日志
/// </summary>
[SugarTable(null, "Pda单据审核日志")]
public class PdaAuditBillLog : EntityBase
{
    public long TranId { get; set; }

    [SugarColumn(IsNullable = true)]
    public string TargetKey { get; set; }

    [SugarColumn(IsNullable = true)]
    public string AuditBillId { get; set; }

    /// <summary>
    /// Unbounded text, so long replies fit.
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
