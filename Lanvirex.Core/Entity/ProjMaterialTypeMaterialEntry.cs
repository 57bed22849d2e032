/*
 * Records one material placed under one type detail row. The detail's name and code are copied
 * onto the row, so it can be read without joining back.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 物料类型定义提交后的物料明细
/// </summary>
[SugarTable("Proj_MaterialTypeMaterialEntry", "物料类型物料明细")]
public class ProjMaterialTypeMaterialEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    /// <summary>
    /// Resolved by navigation from MaterialId, which is a required column here.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "类型明细Id")]
    public long TypeDetailId { get; set; }

    [SugarColumn(ColumnDescription = "类型明细名称", Length = 128, IsNullable = true)]
    public string TypeDetailName { get; set; }

    [SugarColumn(ColumnDescription = "类型明细编码", Length = 64, IsNullable = true)]
    public string TypeDetailNumber { get; set; }
}
