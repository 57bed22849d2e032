/*
 * Groups a material type bill's classification detail rows with the material rows filed under
 * them. Both lists are navigation properties rather than columns.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 物料类型定义: 类型明细（分类条件）与提交后归入各类型的物料
/// </summary>
[SugarTable("Proj_MaterialType", "物料类型定义")]
public class ProjMaterialType : BillEntityBase
{
    [Navigate(NavigateType.OneToMany, nameof(ProjMaterialTypeDetail.Id))]
    public List<ProjMaterialTypeDetail> Details { get; set; }

    [Navigate(NavigateType.OneToMany, nameof(ProjMaterialTypeMaterialEntry.Id))]
    public List<ProjMaterialTypeMaterialEntry> MaterialEntries { get; set; }
}
