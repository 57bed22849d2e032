/*
 * Maps Bd_BarcodeLog through SqlSugar, with one tenant-scoped row per barcode change. Each row
 * pairs before and after values: OriginQty with OpQty, OriginStatus with CurStatus, and source
 * with destination area and location. It also carries the batch, the dates and two sets of bill
 * references, and keeps a JSON snapshot of the barcode before the change. Unit, material, areas
 * and locations are reachable through navigation properties keyed by the Id columns beside them.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码日志：条码的每次变动（数量、状态、位置）一行，同一次操作共用 OpTranId
/// </summary>
[SugarTable("Bd_BarcodeLog", "条码日志")]
public class BdBarcodeLog : EntityTenant
{
    /// <summary>
    /// Nullable, so a log row can be written without a transaction number, and such a row cannot be
    /// grouped with the other rows of its operation; BdContainerLog makes its OpTranId required.
    /// </summary>
    [SugarColumn(ColumnDescription = "操作交易号", IsNullable = true)]
    public long? OpTranId { get; set; }

    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    /// <summary>
    /// The barcode text is stored beside BarcodeId, so a row can be read without loading the
    /// barcode; it allows up to 128 characters and may be null.
    /// </summary>
    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    /// <summary>
    /// Only the quantity before the change and the operated quantity are columns; this table has no
    /// column for the resulting quantity or for the OpQtyType that BdBarcodeChange carries.
    /// </summary>
    [SugarColumn(ColumnDescription = "原数量")]
    public decimal OriginQty { get; set; }

    [SugarColumn(ColumnDescription = "操作数量")]
    public decimal OpQty { get; set; }

    /// <summary>
    /// UnitId and MaterialId are NOT NULL columns, unlike the Id references further down, so every
    /// row names a unit and a material.
    /// </summary>
    [SugarColumn(ColumnDescription = "单位Id")]
    public long UnitId { get; set; }

    [SugarColumn(ColumnDescription = "单位")]
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }

    [SugarColumn(ColumnDescription = "原状态")]
    public BdBarcodeStatus OriginStatus { get; set; }

    [SugarColumn(ColumnDescription = "当前状态")]
    public BdBarcodeStatus CurStatus { get; set; }

    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "物料")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 64, IsNullable = true)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "生产日期", IsNullable = true)]
    public DateTime? ProduceDate { get; set; }

    [SugarColumn(ColumnDescription = "有效期至", IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// The RelBill columns describe the related bill and the SrcBill columns further down describe
    /// the source bill; bill keys allow 128 characters, while bill numbers and types allow 64.
    /// </summary>
    [SugarColumn(ColumnDescription = "关联单据标识", Length = 128, IsNullable = true)]
    public string RelBillKey { get; set; }

    [SugarColumn(ColumnDescription = "关联单据Id", IsNullable = true)]
    public long? RelBillId { get; set; }

    [SugarColumn(ColumnDescription = "关联单据分录Id", IsNullable = true)]
    public long? RelBillEntryId { get; set; }

    [SugarColumn(ColumnDescription = "关联单据编号", Length = 64, IsNullable = true)]
    public string RelBillNo { get; set; }

    [SugarColumn(ColumnDescription = "关联单据类型", Length = 64, IsNullable = true)]
    public string RelBillType { get; set; }

    [SugarColumn(ColumnDescription = "关联单据分录序号", IsNullable = true)]
    public int? RelBillEntrySeq { get; set; }

    /// <summary>
    /// Each area and location Id is optional; its navigation property can only load something when
    /// that Id is set.
    /// </summary>
    [SugarColumn(ColumnDescription = "源库区Id", IsNullable = true)]
    public long? SrcWhAreaId { get; set; }

    [SugarColumn(ColumnDescription = "源库区")]
    [Navigate(NavigateType.OneToOne, nameof(SrcWhAreaId))]
    public BdWhArea SrcWhArea { get; set; }

    [SugarColumn(ColumnDescription = "源库位Id", IsNullable = true)]
    public long? SrcWhLocId { get; set; }

    [SugarColumn(ColumnDescription = "源库位")]
    [Navigate(NavigateType.OneToOne, nameof(SrcWhLocId))]
    public BdWhLoc SrcWhLoc { get; set; }

    [SugarColumn(ColumnDescription = "目标库区Id", IsNullable = true)]
    public long? DestWhAreaId { get; set; }

    [SugarColumn(ColumnDescription = "目标库区")]
    [Navigate(NavigateType.OneToOne, nameof(DestWhAreaId))]
    public BdWhArea DestWhArea { get; set; }

    [SugarColumn(ColumnDescription = "目标库位Id", IsNullable = true)]
    public long? DestWhLocId { get; set; }

    [SugarColumn(ColumnDescription = "目标库位")]
    [Navigate(NavigateType.OneToOne, nameof(DestWhLocId))]
    public BdWhLoc DestWhLoc { get; set; }

    [SugarColumn(ColumnDescription = "来源单据标识", Length = 128, IsNullable = true)]
    public string SrcBillKey { get; set; }

    [SugarColumn(ColumnDescription = "来源单据类型", Length = 64, IsNullable = true)]
    public string SrcBillType { get; set; }

    [SugarColumn(ColumnDescription = "来源单据Id", IsNullable = true)]
    public long? SrcBillId { get; set; }

    [SugarColumn(ColumnDescription = "来源单据分录Id", IsNullable = true)]
    public long? SrcBillEntryId { get; set; }

    [SugarColumn(ColumnDescription = "来源单据编号", Length = 64, IsNullable = true)]
    public string SrcBillNo { get; set; }

    [SugarColumn(ColumnDescription = "来源单据分录序号", IsNullable = true)]
    public int? SrcBillEntrySeq { get; set; }

    /// <summary>
    /// 变动前的条码（JSON），用于回滚
    /// </summary>
    [SugarColumn(ColumnDescription = "原条码JSON", ColumnDataType = "text", IsNullable = true)]
    public string OriginBarcodeJson { get; set; }
}
