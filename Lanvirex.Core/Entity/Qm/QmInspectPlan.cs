/*
 * Defines an inspection plan for a warehouse and an inspection material category, with its
 * inspection items loaded as child entries. MaterialId and SupplierId are nullable, so a plan can
 * cover the whole category or any supplier instead of one material or one supplier.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Qm;

/// <summary>IQC 检验方案：某仓库、检验物料类别（及物料、供应商）的检验项目</summary>
[SugarTable(null, "检验方案")]
public class QmInspectPlan : BillEntityBase
{
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public long InspectMaterialCategoryId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(InspectMaterialCategoryId))]
    public BdInspectMaterialCategory InspectMaterialCategory { get; set; }
    public long? MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long? SupplierId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }
    public QmInspectPlanStatus Status { get; set; }
    /// <summary>检验标准</summary>
    public string Standard { get; set; }
    public QmInspectPlanDataSource? DataSource { get; set; }
    /// <summary>检验依据</summary>
    public string InspectionBasis { get; set; }
    public string VersionNumber { get; set; }
    /// <summary>
    /// Loads entries whose Id equals this plan's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(QmInspectPlanEntry.Id))]
    public List<QmInspectPlanEntry> Entries { get; set; }
}
