/*
 * Defines the columns shared by every inventory log row: the stock dimensions of the StkInventory
 * ledger, a signed change amount with the resulting quantity, the bill and task behind the change,
 * and a group name. The class is abstract and has no table attribute, so it only lends these
 * columns to the quantity, lock, pre-in and freeze logs and to their rollback subclasses. For
 * example, shipping 8 from a ledger row holding 50 logs Qty -8 and UpdatedQty 42.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>Columns shared by the inventory change logs (quantity, lock, pre-in, freeze) and their rollback copies.</summary>
public abstract class StkInventoryLogBase : EntityTenant
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    /// <summary>本次变动数量（带符号）</summary>
    public decimal Qty { get; set; }
    /// <summary>变动后数量</summary>
    public decimal UpdatedQty { get; set; }
    public long OwnerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OwnerId))]
    public BdOwner Owner { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? AuxPropValueId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(AuxPropValueId))]
    public BdAuxPropValue AuxPropValue { get; set; }
    /// <summary>
    /// Warehouse, area and location ids are required, so each log row names the exact location
    /// whose quantity changed.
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
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    /// <summary>
    /// RelBillKey through RelTaskId are nullable and have no navigation property. They point back
    /// to the bill, entry and task that caused the change as plain values.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string RelBillKey { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string RelBillNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string RelBillType { get; set; }
    [SugarColumn(IsNullable = true)]
    public int? RelSeq { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? RelBillId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? RelBillEntryId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string RelSourceBillNo { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? RelTaskId { get; set; }
    /// <summary>操作分组（审核、发运 ...），回滚按此分组</summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string GroupName { get; set; }

    /// <summary>
    /// These shortcuts return null until the matching navigation property is loaded.
    /// </summary>
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    public string OwnerNumber => Owner?.Number;
    public string OwnerName => Owner?.Name;
    public string AuxPropValueNumber => AuxPropValue?.Number;
    public string AuxPropValueName => AuxPropValue?.Name;
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    public string WhAreaNumber => WhArea?.Number;
    public string WhAreaName => WhArea?.Name;
    public string WhLocNumber => WhLoc?.Number;
    public string WhLocName => WhLoc?.Name;
    public string ContainerNumber => Container?.Number;
    public string UnitNumber => Unit?.Number;
    public string UnitName => Unit?.Name;
}
