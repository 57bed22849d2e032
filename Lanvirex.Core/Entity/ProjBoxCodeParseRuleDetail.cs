/*
 * Describes how one field is cut from one box code type: the source, the parse method, and either
 * a separator with a segment number or a start and end position. For example, start 3 and end 7
 * take five characters, the third through the seventh, because both ends are included.
 */
using Lanvirex.Core.Enum.Proj;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 客户箱码解析规则明细: 一个箱码类型的一个字段如何取值（位置从 1 起，含两端；段号从 1 起）
/// </summary>
[SugarTable("Proj_BoxCodeParseRuleDetail", "客户箱码解析规则明细")]
public class ProjBoxCodeParseRuleDetail : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "箱码类型")]
    public BoxCodeType BoxCodeType { get; set; }

    [SugarColumn(ColumnDescription = "字段")]
    public FieldName FieldName { get; set; }

    [SugarColumn(ColumnDescription = "箱码来源")]
    public BoxCodeSource BoxCodeSource { get; set; }

    [SugarColumn(ColumnDescription = "截取方式")]
    public ParseMethod ParseMethod { get; set; }

    [SugarColumn(ColumnDescription = "分隔符", Length = 16, IsNullable = true)]
    public string Separator { get; set; }

    /// <summary>
    /// Counts from 1. With separator "," and code "A,B,C", segment 2 selects B.
    /// </summary>
    [SugarColumn(ColumnDescription = "段号")]
    public int SegmentNumber { get; set; }

    [SugarColumn(ColumnDescription = "起始位")]
    public int StartPosition { get; set; }

    [SugarColumn(ColumnDescription = "截止位")]
    public int EndPosition { get; set; }

    [SugarColumn(ColumnDescription = "数量单位")]
    public QuantityUnit QuantityUnit { get; set; }
}
