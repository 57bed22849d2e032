/*
 * Pairs a header bill that holds the special-case type with entry rows that each hold one
 * material-number pattern. The header decides which switch applies, and the entries decide which
 * materials it reaches.
 */
using Lanvirex.Core.Enum.Proj;
using SqlSugar;

namespace Lanvirex.Core.Entity.Proj;

/// <summary>
/// 特殊用料: 审核时按明细的物料编码（含 % 者为包含匹配）改写物料的一个开关
/// </summary>
[SugarTable("Proj_SpecialCase", "特殊用料")]
public class ProjSpecialCase : BillEntityBase
{
    [SugarColumn(ColumnDescription = "特殊情况类型")]
    public SpecialCaseType SpecialCaseType { get; set; }

    [Navigate(NavigateType.OneToMany, nameof(ProjSpecialCaseEntry.Id))]
    public List<ProjSpecialCaseEntry> ProjSpecialCaseEntries { get; set; }
}

/// <summary>
/// 特殊用料明细
/// </summary>
[SugarTable("Proj_SpecialCaseEntry", "特殊用料明细")]
public class ProjSpecialCaseEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "物料编码", Length = 128, IsNullable = true)]
    public string MaterialNumber { get; set; }
}
