/*
 * Holds a parsing rule for a customer short name and an optional function point, together with
 * sample outer and inner box codes. The codes are parsed either by field-by-field detail rows or
 * by a script. IsScript marks which of the two the rule uses, and the detail rows carry the
 * positions and segments.
 */
using Lanvirex.Core.Enum.Proj;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 客户箱码解析规则: 按客户简称配置外箱/内箱码如何解析出客户物料编码、数量、助记码；或用 C# 脚本解析
/// </summary>
[SugarTable("Proj_BoxCodeParseRule", "客户箱码解析规则")]
public class ProjBoxCodeParseRule : BdEntityBase
{
    [SugarColumn(ColumnDescription = "客户简称", Length = 128, IsNullable = true)]
    public string CustomerShortName { get; set; }

    [SugarColumn(ColumnDescription = "功能点", IsNullable = true)]
    public FunctionPoint? FunctionPoint { get; set; }

    [SugarColumn(ColumnDescription = "外箱箱码示例", Length = 512, IsNullable = true)]
    public string OuterBoxCode { get; set; }

    [SugarColumn(ColumnDescription = "内箱箱码示例", Length = 512, IsNullable = true)]
    public string InnerBoxCode { get; set; }

    [SugarColumn(ColumnDescription = "是否脚本")]
    public bool IsScript { get; set; }

    /// <summary>
    /// Stored as a text column, so no Length setting caps the size of the script.
    /// </summary>
    [SugarColumn(ColumnDescription = "脚本", ColumnDataType = "text", IsNullable = true)]
    public string Script { get; set; }

    [Navigate(NavigateType.OneToMany, nameof(ProjBoxCodeParseRuleDetail.Id))]
    public List<ProjBoxCodeParseRuleDetail> Details { get; set; }
}
