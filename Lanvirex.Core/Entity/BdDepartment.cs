/*
 * Department base data that points to its parent department through the nullable ParentId and a
 * self-referencing navigation. It flags quality departments with a NOT NULL bool that defaults to
 * false.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 部门
/// </summary>
[SugarTable("Bd_Department", "部门")]
public class BdDepartment : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "全称", Length = 256, IsNullable = true)]
    public string FullName { get; set; }

    [SugarColumn(ColumnDescription = "上级部门Id", IsNullable = true)]
    public long? ParentId { get; set; }

    [SugarColumn(ColumnDescription = "上级部门")]
    [Navigate(NavigateType.OneToOne, nameof(ParentId))]
    public BdDepartment Parent { get; set; }

    [SugarColumn(ColumnDescription = "是否质量部门")]
    public bool IsQcDepartment { get; set; }
}
