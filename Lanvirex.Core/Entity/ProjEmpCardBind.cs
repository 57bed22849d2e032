/*
 * Links one work permit to one material as a tenant-scoped row, copying the material code and name
 * beside the optional material id.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 员工上岗证绑定的物料
/// </summary>
[SugarTable("Proj_EmpCardBind", "员工上岗证绑定物料")]
public class ProjEmpCardBind : EntityTenant
{
    [SugarColumn(ColumnDescription = "上岗证Id")]
    public long EmpCardId { get; set; }

    /// <summary>
    /// Nullable, so a binding can carry only the copied code and name.
    /// </summary>
    [SugarColumn(ColumnDescription = "物料Id", IsNullable = true)]
    public long? MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 128, IsNullable = true)]
    public string MaterialNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }
}
