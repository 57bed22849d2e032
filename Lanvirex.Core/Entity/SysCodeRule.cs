using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 编码规则：按分录（常量、日期、字段、流水号）顺序拼出单据编号、编码或条码；Number 是调用方用的规则键（如 BdUnit_Number）
/// </summary>
[SugarTable("Sys_CodeRule", "编码规则")]
public class SysCodeRule : BdEntityBase
{
    [SugarColumn(ColumnDescription = "实体名称", Length = 128, IsNullable = true)]
    public string EntityName { get; set; }

    [SugarColumn(ColumnDescription = "是否条码规则")]
    public bool IsBarcodeCodeRule { get; set; }

    [Navigate(NavigateType.OneToMany, nameof(SysCodeRuleEntry.Id))]
    public List<SysCodeRuleEntry> Entries { get; set; }
}

/// <summary>编码规则的一段</summary>
[SugarTable("Sys_CodeRuleEntry", "编码规则明细")]
public class SysCodeRuleEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "元素类型")]
    public ElementType ElementType { get; set; }

    /// <summary>Const: the text; Date: the format (e.g. yyyyMMdd); Field: the entity's property name.</summary>
    [SugarColumn(ColumnDescription = "元素值", Length = 128, IsNullable = true)]
    public string ElementValue { get; set; }

    /// <summary>Serial: digits (zero padded); Field: the most characters kept (0 keeps all).</summary>
    [SugarColumn(ColumnDescription = "长度")]
    public int Length { get; set; }
}
