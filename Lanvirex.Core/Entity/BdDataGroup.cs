/*
 * Groups form a tree through Pid. Children is marked IsIgnore, so it is not a database column and
 * stays null until code fills it.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 数据分组（树形，按 GroupKey 区分用途，Pid 为 0 表示顶层）
/// </summary>
[SugarTable("Bd_DataGroup", "数据分组")]
public class BdDataGroup : BdEntityBase
{
    [SugarColumn(ColumnDescription = "上级分组Id")]
    public long Pid { get; set; }

    [SugarColumn(ColumnDescription = "分组标识", Length = 128, IsNullable = true)]
    public string GroupKey { get; set; }

    [SugarColumn(IsIgnore = true)]
    public List<BdDataGroup> Children { get; set; }

    /// <summary>
    /// Reinspection cycle in days; BdMaterial has its own MaterialCycle column with the same
    /// description.
    /// </summary>
    [SugarColumn(ColumnDescription = "复检周期(天)", IsNullable = true)]
    public int? InspectionCycle { get; set; }

    [SugarColumn(ColumnDescription = "分组值", Length = 128, IsNullable = true)]
    public string GroupValue { get; set; }
}
