/*
 * Defines the material master record on Bd_Material. It holds a required base unit and an optional
 * auxiliary unit, switches for batch, serial-number and shelf-life handling, prices, dimensions
 * and weights, stock thresholds, and packing and stacking data. It also holds a default route,
 * inspection and type references, and flags for FIFO, BOM expansion and plating. Group, units,
 * route and customer entries are reached through SqlSugar navigations keyed by the Id columns
 * beside them.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 物料
/// </summary>
[SugarTable("Bd_Material", "物料")]
public class BdMaterial : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "规格型号", Length = 256, IsNullable = true)]
    public string Specification { get; set; }

    [SugarColumn(ColumnDescription = "物料分组Id", IsNullable = true)]
    public long? MaterialGroupId { get; set; }

    [SugarColumn(ColumnDescription = "物料分组")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialGroupId))]
    public BdMaterialGroup MaterialGroup { get; set; }

    /// <summary>
    /// UnitId is the only unit reference that is NOT NULL, so every material has a base unit;
    /// AuxUnitId and its navigation may be empty.
    /// </summary>
    [SugarColumn(ColumnDescription = "单位Id")]
    public long UnitId { get; set; }

    [SugarColumn(ColumnDescription = "单位")]
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }

    [SugarColumn(ColumnDescription = "辅助单位Id", IsNullable = true)]
    public long? AuxUnitId { get; set; }

    [SugarColumn(ColumnDescription = "辅助单位")]
    [Navigate(NavigateType.OneToOne, nameof(AuxUnitId))]
    public BdUnit AuxUnit { get; set; }

    /// <summary>
    /// The batch, serial-number and shelf-life switches are non-nullable bools, false on a new
    /// object and stored in NOT NULL columns.
    /// </summary>
    [SugarColumn(ColumnDescription = "启用批号管理")]
    public bool IsBatchManage { get; set; }

    [SugarColumn(ColumnDescription = "启用序列号管理")]
    public bool IsSnManage { get; set; }

    [SugarColumn(ColumnDescription = "启用保质期管理")]
    public bool IsKfPeriod { get; set; }

    /// <summary>
    /// A second shelf-life switch, for barcodes, stored apart from IsKfPeriod; nothing in this
    /// class links the two.
    /// </summary>
    [SugarColumn(ColumnDescription = "条码启用保质期管理")]
    public bool IsBarcodeKfPeriod { get; set; }

    /// <summary>
    /// ExpPeriod is a count read together with ExpUnit, so the same value 12 means different spans
    /// under different units. ExpUnit is nullable, while ExpPeriod is not and defaults to 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "保质期")]
    public int ExpPeriod { get; set; }

    [SugarColumn(ColumnDescription = "保质期单位", IsNullable = true)]
    public ExpUnit? ExpUnit { get; set; }

    /// <summary>
    /// 辅助属性类型编码（JSON 字符串数组）
    /// </summary>
    [SugarColumn(ColumnDescription = "辅助属性类型编码", Length = 512, IsNullable = true)]
    public string? AuxPropTypeNumbers { get; set; }

    /// <summary>
    /// Price is the tax-inclusive unit price and StdPrice the standard unit price; both are
    /// nullable, so a missing price can be told apart from 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "含税单价", IsNullable = true)]
    public decimal? Price { get; set; }

    [SugarColumn(ColumnDescription = "标准单价", IsNullable = true)]
    public decimal? StdPrice { get; set; }

    /// <summary>
    /// Dimensions, weights and volumes are bare decimals; no unit for them is stored on the
    /// material.
    /// </summary>
    [SugarColumn(ColumnDescription = "长", IsNullable = true)]
    public decimal? Length { get; set; }

    [SugarColumn(ColumnDescription = "宽", IsNullable = true)]
    public decimal? Width { get; set; }

    [SugarColumn(ColumnDescription = "高", IsNullable = true)]
    public decimal? Height { get; set; }

    [SugarColumn(ColumnDescription = "净重", IsNullable = true)]
    public decimal? NetWeight { get; set; }

    [SugarColumn(ColumnDescription = "毛重", IsNullable = true)]
    public decimal? GrossWeight { get; set; }

    [SugarColumn(ColumnDescription = "物料体积", IsNullable = true)]
    public decimal? Volume { get; set; }

    [SugarColumn(ColumnDescription = "包装体积", IsNullable = true)]
    public decimal? PackingVolume { get; set; }

    [SugarColumn(ColumnDescription = "最小库存", IsNullable = true)]
    public decimal? MinInvQty { get; set; }

    [SugarColumn(ColumnDescription = "安全库存", IsNullable = true)]
    public decimal? SafetyStock { get; set; }

    /// <summary>
    /// StdPackingQty is NOT NULL and defaults to 0, while the tray and box rules further down are
    /// free-text strings.
    /// </summary>
    [SugarColumn(ColumnDescription = "标准装箱量")]
    public decimal StdPackingQty { get; set; }

    [SugarColumn(ColumnDescription = "启用收货检验")]
    public bool IsCheckReceive { get; set; }

    [SugarColumn(ColumnDescription = "物料属性", Length = 64, IsNullable = true)]
    public string MaterialProp { get; set; }

    /// <summary>
    /// The optional default route, loaded as EngRoute through the navigation when RouteId is set.
    /// </summary>
    [SugarColumn(ColumnDescription = "默认工艺路线Id", IsNullable = true)]
    public long? RouteId { get; set; }

    [SugarColumn(ColumnDescription = "默认工艺路线")]
    [Navigate(NavigateType.OneToOne, nameof(RouteId))]
    public EngRoute Route { get; set; }

    [SugarColumn(ColumnDescription = "作业切换时间(分钟)", IsNullable = true)]
    public decimal JobSwitchTime { get; set; }

    [SugarColumn(ColumnDescription = "是否拆包")]
    public bool IsUnpack { get; set; }

    [SugarColumn(ColumnDescription = "原材料分类", Length = 64, IsNullable = true)]
    public string? Group { get; set; }

    [SugarColumn(ColumnDescription = "存储条件", Length = 64, IsNullable = true)]
    public string StorageConditions { get; set; }

    [SugarColumn(ColumnDescription = "UPC", Length = 64, IsNullable = true)]
    public string UPC { get; set; }

    [SugarColumn(ColumnDescription = "MODEL", Length = 64, IsNullable = true)]
    public string MODEL { get; set; }

    [SugarColumn(ColumnDescription = "物料绑定工位", Length = 128, IsNullable = true)]
    public string MaterialBindingStation { get; set; }

    [SugarColumn(ColumnDescription = "生产车间", Length = 128, IsNullable = true)]
    public string ProductionWorkshop { get; set; }

    [SugarColumn(ColumnDescription = "存货类别", Length = 128, IsNullable = true)]
    public string InventoryCategory { get; set; }

    [SugarColumn(ColumnDescription = "垒放层数", IsNullable = true)]
    public int? StackingLayers { get; set; }

    [SugarColumn(ColumnDescription = "是否校验齐套")]
    public bool IsValidateBom { get; set; }

    [SugarColumn(ColumnDescription = "托规", Length = 64, IsNullable = true)]
    public string TrayRule { get; set; }

    [SugarColumn(ColumnDescription = "箱规", Length = 64, IsNullable = true)]
    public string PackingRule { get; set; }

    /// <summary>
    /// Reinspection cycle in days, the same description BdDataGroup gives its InspectionCycle; this
    /// class does not say which of the two takes precedence.
    /// </summary>
    [SugarColumn(ColumnDescription = "复检周期(天)", IsNullable = true)]
    public int? MaterialCycle { get; set; }

    [SugarColumn(ColumnDescription = "允许调拨")]
    public bool IsAllowAllocate { get; set; }

    [SugarColumn(ColumnDescription = "允许超发")]
    public bool IsOverOut { get; set; }

    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string? NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }

    /// <summary>
    /// A one-to-many navigation on the child's Id column, the same pattern BdBatchFile uses for its
    /// trace entries, so each BdMaterialEntry row carries this material's key in Id.
    /// </summary>
    [SugarColumn(ColumnDescription = "客户分录")]
    [Navigate(NavigateType.OneToMany, nameof(BdMaterialEntry.Id))]
    public List<BdMaterialEntry> Entries { get; set; }

    /// <summary>
    /// Inspection category and type detail are stored as Id, number and name columns with no
    /// navigation, so their number and name are read straight from this row.
    /// </summary>
    [SugarColumn(ColumnDescription = "检验物料类别Id", IsNullable = true)]
    public long? InspectionCategoryId { get; set; }

    [SugarColumn(ColumnDescription = "检验物料类别编码", Length = 64, IsNullable = true)]
    public string InspectionCategoryNumber { get; set; }

    [SugarColumn(ColumnDescription = "检验物料类别名称", Length = 128, IsNullable = true)]
    public string InspectionCategoryName { get; set; }

    [SugarColumn(ColumnDescription = "物料类型明细Id", IsNullable = true)]
    public long? MaterialTypeDetailId { get; set; }

    [SugarColumn(ColumnDescription = "物料类型明细编码", Length = 64, IsNullable = true)]
    public string MaterialTypeDetailNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料类型明细名称", Length = 128, IsNullable = true)]
    public string MaterialTypeDetailName { get; set; }

    /// <summary>
    /// Drawing and sample addresses are plain strings of up to 512 characters.
    /// </summary>
    [SugarColumn(ColumnDescription = "图纸地址", Length = 512, IsNullable = true)]
    public string DrawingUrl { get; set; }

    [SugarColumn(ColumnDescription = "样品地址", Length = 512, IsNullable = true)]
    public string SampleUrl { get; set; }

    /// <summary>
    /// IsMustFifo, IsExpandBom and IsPlated are NOT NULL flags that default to false.
    /// </summary>
    [SugarColumn(ColumnDescription = "必须先进先出")]
    public bool IsMustFifo { get; set; }

    [SugarColumn(ColumnDescription = "是否展开BOM")]
    public bool IsExpandBom { get; set; }

    [SugarColumn(ColumnDescription = "是否电镀")]
    public bool IsPlated { get; set; }
}
