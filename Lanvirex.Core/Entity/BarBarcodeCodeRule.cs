/*
 * Binds a code rule, loaded through CodeRuleId as CodeRule, to one FuncKey and PropertyName pair.
 * IsDefault is a plain per-row flag, and nothing here limits how many rows share a pair or are
 * marked default.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码编码规则绑定：某功能（FuncKey）的某字段（PropertyName）用哪条编码规则生成
/// </summary>
[SugarTable("Bar_BarcodeCodeRule", "条码编码规则绑定")]
public class BarBarcodeCodeRule : EntityTenant
{
    [SugarColumn(ColumnDescription = "功能点Key", Length = 128)]
    public string FuncKey { get; set; }

    [SugarColumn(ColumnDescription = "属性名称", Length = 128)]
    public string PropertyName { get; set; }

    [SugarColumn(ColumnDescription = "编码规则Id")]
    public long CodeRuleId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(CodeRuleId))]
    public SysCodeRule CodeRule { get; set; }

    [SugarColumn(ColumnDescription = "是否默认")]
    public bool IsDefault { get; set; }
}
