/*
 * Keeps the stock ledger, where each row is the quantity of one material at one warehouse, area
 * and location, further split by batch, dates, container, owner and aux value. The quantity is
 * held as separate stored on-hand, locked, frozen, pre-in and available columns. Nothing here
 * recomputes them, so code that changes Qty, LockQty or FreezeQty must also rewrite AvailableQty.
 * For example, Qty 100, LockQty 20 and FreezeQty 5 give AvailableQty 75, and PreInQty plays no
 * part. The log entities carry the same dimension columns.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存账: one row per material, batch, dates, location, container, owner and aux value.</summary>
[SugarTable(null, "库存账")]
public class StkInventory : EntityTenant
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// The batch file is matched on BatchNo text against BdBatchFile.BatchNo, not on an id.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(BatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile BatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// Warehouse, area and location ids are non-nullable, so every ledger row sits at a concrete
    /// location. The nullable dimensions are batch, dates, container and aux value.
    /// </summary>
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public long WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public long WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? ContainerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ContainerId))]
    public BdContainer Container { get; set; }
    public long OwnerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OwnerId))]
    public BdOwner Owner { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? AuxPropValueId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(AuxPropValueId))]
    public BdAuxPropValue AuxPropValue { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    /// <summary>库存数量</summary>
    public decimal Qty { get; set; }
    /// <summary>锁定数量</summary>
    public decimal LockQty { get; set; }
    /// <summary>冻结数量</summary>
    public decimal FreezeQty { get; set; }
    /// <summary>预入数量（在途）</summary>
    public decimal PreInQty { get; set; }
    /// <summary>可用数量 = Qty - LockQty - FreezeQty</summary>
    public decimal AvailableQty { get; set; }

    /// <summary>
    /// These shortcuts return null for any navigation the query did not load. For example,
    /// MaterialNumber stays null unless Material was included.
    /// </summary>
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    public string MaterialSpecification => Material?.Specification;
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    public string WhAreaNumber => WhArea?.Number;
    public string WhAreaName => WhArea?.Name;
    public string WhLocNumber => WhLoc?.Number;
    public string WhLocName => WhLoc?.Name;
    public string ContainerNumber => Container?.Number;
    public string OwnerNumber => Owner?.Number;
    public string OwnerName => Owner?.Name;
    public string UnitName => Unit?.Name;
    public string AuxPropValueNumber => AuxPropValue?.Number;
    public string AuxPropValueName => AuxPropValue?.Name;
}
