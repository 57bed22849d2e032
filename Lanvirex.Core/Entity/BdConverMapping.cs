/*
 * Each row adds a MonthDay enum value and a ConverType rule to the Number and Name inherited from
 * BdEntityBase.
 */
using Lanvirex.Core.Enum.Proj;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 日期转换映射：Number 为原月/日，Name 为转换后的文本
/// </summary>
[SugarTable("Bd_ConverMapping", "日期转换映射")]
public class BdConverMapping : BdEntityBase
{
    [SugarColumn(ColumnDescription = "月/日")]
    public MonthDay MonthDay { get; set; }

    [SugarColumn(ColumnDescription = "转换规则")]
    public ConverType ConverType { get; set; }
}
