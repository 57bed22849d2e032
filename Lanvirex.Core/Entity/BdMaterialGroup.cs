/*
 * Holds material groups as a flat table linked by Pid; Children is never stored and has to be
 * filled in memory to build the tree.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 物料分组（树形，Pid 为 0 表示顶层）
/// </summary>
[SugarTable("Bd_MaterialGroup", "物料分组")]
public class BdMaterialGroup : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "上级分组Id")]
    public long Pid { get; set; }

    [SugarColumn(IsIgnore = true)]
    public List<BdMaterialGroup> Children { get; set; }
}
