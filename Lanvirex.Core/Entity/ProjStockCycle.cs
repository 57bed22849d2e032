/*
 * Maps one cycle-count line onto the Proj_StockCycle table through SqlSugar attributes, for a
 * single location, material, batch and owner. Book quantity, counted quantity and the gain and
 * loss figures are stored side by side as plain columns, and nothing here derives one from
 * another. Scanned barcodes hang off the row as child entries, loaded through the BarcodeEntries
 * navigation.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 循环盘点: 一个库位上一个物料/批号/货主的盘点结果，结束时按盘盈盘亏生成库存调整单
/// </summary>
[SugarTable("Proj_StockCycle", "循环盘点")]
public class ProjStockCycle : BillEntityBase
{
    [SugarColumn(ColumnDescription = "盘点状态")]
    public ProjStockCycleStatus Status { get; set; }

    [SugarColumn(ColumnDescription = "推送标志")]
    public PushFlag PushFlag { get; set; }

    [SugarColumn(ColumnDescription = "仓库Id")]
    public long WarehouseId { get; set; }

    /// <summary>
    /// SqlSugar loads this from WarehouseId only when a query includes the navigation; otherwise it
    /// stays null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }

    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 128, IsNullable = true)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "生产日期", IsNullable = true)]
    public DateTime? ProduceDate { get; set; }

    [SugarColumn(ColumnDescription = "失效日期", IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }

    [SugarColumn(ColumnDescription = "库区Id")]
    public long WhAreaId { get; set; }

    [SugarColumn(ColumnDescription = "库位Id")]
    public long WhLocId { get; set; }

    /// <summary>
    /// Nullable, so a count line need not sit in a container.
    /// </summary>
    [SugarColumn(ColumnDescription = "容器Id", IsNullable = true)]
    public long? ContainerId { get; set; }

    /// <summary>
    /// AcctQty, CountQty, GainQty and LossQty are kept as given; no property here computes gain or
    /// loss from the other two.
    /// </summary>
    [SugarColumn(ColumnDescription = "账存数量")]
    public decimal AcctQty { get; set; }

    [SugarColumn(ColumnDescription = "盘点数量")]
    public decimal CountQty { get; set; }

    [SugarColumn(ColumnDescription = "盘盈数量")]
    public decimal GainQty { get; set; }

    [SugarColumn(ColumnDescription = "盘亏数量")]
    public decimal LossQty { get; set; }

    [SugarColumn(ColumnDescription = "单位Id")]
    public long UnitId { get; set; }

    [SugarColumn(ColumnDescription = "货主Id")]
    public long OwnerId { get; set; }

    /// <summary>
    /// Loads barcode rows whose Id equals this count line's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(ProjStockCycleBarcodeEntry.Id))]
    public List<ProjStockCycleBarcodeEntry> BarcodeEntries { get; set; }
}
