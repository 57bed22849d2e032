/*
 * Defines a storage location with its warehouse and area, put-away and pick ordering, four
 * capacity limits, minimum and maximum stock, and two movement flags.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 库位，属于一个仓库的一个库区
/// </summary>
[SugarTable("Bd_WhLoc", "库位")]
public class BdWhLoc : EsBdEntityBase
{
    /// <summary>
    /// WarehouseId and WhAreaId are both stored, so the warehouse sits on the row as well as being
    /// reachable through the area; nothing here checks that the two agree.
    /// </summary>
    [SugarColumn(ColumnDescription = "仓库Id")]
    public long WarehouseId { get; set; }

    [SugarColumn(ColumnDescription = "仓库")]
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }

    [SugarColumn(ColumnDescription = "库区Id")]
    public long WhAreaId { get; set; }

    [SugarColumn(ColumnDescription = "库区")]
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }

    /// <summary>
    /// Nullable orders; null means the location has no set position in the put-away or pick
    /// sequence.
    /// </summary>
    [SugarColumn(ColumnDescription = "上架顺序", IsNullable = true)]
    public int? PutAwayOrder { get; set; }

    [SugarColumn(ColumnDescription = "拣货顺序", IsNullable = true)]
    public int? PickOrder { get; set; }

    /// <summary>
    /// Quantity, weight, volume and package capacities are separate nullable limits, so a location
    /// can cap one measure and leave the others open.
    /// </summary>
    [SugarColumn(ColumnDescription = "数量容量", IsNullable = true)]
    public decimal? QtyCapacity { get; set; }

    [SugarColumn(ColumnDescription = "重量容量", IsNullable = true)]
    public decimal? WeightCapacity { get; set; }

    [SugarColumn(ColumnDescription = "体积容量", IsNullable = true)]
    public decimal? VolumeCapacity { get; set; }

    [SugarColumn(ColumnDescription = "箱数容量", IsNullable = true)]
    public decimal? PackageCapacity { get; set; }

    /// <summary>
    /// Minimum and maximum stock are both optional, and neither is checked against the other here.
    /// </summary>
    [SugarColumn(ColumnDescription = "最小库存", IsNullable = true)]
    public decimal? MinInvQty { get; set; }

    [SugarColumn(ColumnDescription = "最大库存", IsNullable = true)]
    public decimal? MaxInvQty { get; set; }

    /// <summary>
    /// Group and Floor are strings of up to 64 characters, so Floor is text and not a number.
    /// </summary>
    [SugarColumn(ColumnDescription = "原材料分类", Length = 64, IsNullable = true)]
    public string Group { get; set; }

    [SugarColumn(ColumnDescription = "层数", Length = 64, IsNullable = true)]
    public string Floor { get; set; }

    /// <summary>
    /// Both flags default to false, so a new location neither accepts uninspected barcodes nor
    /// allows transfers until they are set.
    /// </summary>
    [SugarColumn(ColumnDescription = "可上架未检条码")]
    public bool IsPutAwayNonInspect { get; set; }

    [SugarColumn(ColumnDescription = "允许调拨")]
    public bool IsAllowAllocate { get; set; }

    /// <summary>
    /// 外部系统仓库（演示模型用，不入库）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public BdStock Stock { get; set; }
}
