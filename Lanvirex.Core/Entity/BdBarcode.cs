/*
 * Local barcode record with real links, unlike the string-copied BarBarcode. Material, unit,
 * container, owner, auxiliary property value, warehouse, area, location, supplier, customer and
 * current operation are each an Id column plus a one-to-one Navigate property. It also tracks
 * where the barcode came from (the Src fields), the last document that acted on it (the LastExec
 * fields), production progress, print history and the package it sits in.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 本地条码：一个条码一行，记录物料、批号、数量与当前所在仓库库区库位
/// </summary>
[SugarTable("Bd_Barcode", "条码")]
public class BdBarcode : EntityTenant
{
    /// <summary>
    /// Declared without IsNullable, so the column does not accept null, and limited to 128
    /// characters.
    /// </summary>
    [SugarColumn(ColumnDescription = "条码", Length = 128)]
    public string Barcode { get; set; }

    /// <summary>
    /// Nullable here, whereas BarBarcode and BarPackage keep BuildTranId as a non-nullable long.
    /// </summary>
    [SugarColumn(ColumnDescription = "生成交易号", IsNullable = true)]
    public long? BuildTranId { get; set; }

    [SugarColumn(ColumnDescription = "功能点Key", Length = 128, IsNullable = true)]
    public string FuncKey { get; set; }

    [SugarColumn(ColumnDescription = "来源单据标识", Length = 128, IsNullable = true)]
    public string SrcBillKey { get; set; }

    [SugarColumn(ColumnDescription = "来源单据编号", Length = 64, IsNullable = true)]
    public string SrcBillNo { get; set; }

    [SugarColumn(ColumnDescription = "来源单据类型", Length = 64, IsNullable = true)]
    public string SrcBillType { get; set; }

    /// <summary>
    /// Source ids are typed: SrcBillEntrySeq is an int and SrcBillId and SrcBillEntryId are longs,
    /// while SrcEsBillNo and SrcNsBillNo hold further bill numbers as text.
    /// </summary>
    [SugarColumn(ColumnDescription = "来源单据分录序号", IsNullable = true)]
    public int? SrcBillEntrySeq { get; set; }

    [SugarColumn(ColumnDescription = "来源单据Id", IsNullable = true)]
    public long? SrcBillId { get; set; }

    [SugarColumn(ColumnDescription = "来源单据分录Id", IsNullable = true)]
    public long? SrcBillEntryId { get; set; }

    [SugarColumn(ColumnDescription = "来源外部系统单据编号", Length = 64, IsNullable = true)]
    public string SrcEsBillNo { get; set; }

    [SugarColumn(ColumnDescription = "来源NS单据编号", Length = 64, IsNullable = true)]
    public string SrcNsBillNo { get; set; }

    /// <summary>
    /// Uses BdBarcodeStatus, a different enum from the BarcodeStatus on BarBarcode.
    /// </summary>
    [SugarColumn(ColumnDescription = "条码状态")]
    public BdBarcodeStatus Status { get; set; }

    [SugarColumn(ColumnDescription = "条码有效期至", IsNullable = true)]
    public DateTime? BarcodeExpiryDate { get; set; }

    /// <summary>
    /// MaterialId and UnitId are required longs, and every other linked Id in this class is
    /// nullable.
    /// </summary>
    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "物料")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 64, IsNullable = true)]
    public string BatchNo { get; set; }

    /// <summary>
    /// 批号档案（物料+批号，由代码填充）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public BdBatchFile BatchFile { get; set; }

    [SugarColumn(ColumnDescription = "生产日期", IsNullable = true)]
    public DateTime? ProduceDate { get; set; }

    [SugarColumn(ColumnDescription = "有效期至", IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// Required decimal quantity, counted in the unit given by UnitId.
    /// </summary>
    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }

    [SugarColumn(ColumnDescription = "单位Id")]
    public long UnitId { get; set; }

    [SugarColumn(ColumnDescription = "单位")]
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }

    [SugarColumn(ColumnDescription = "容器Id", IsNullable = true)]
    public long? ContainerId { get; set; }

    [SugarColumn(ColumnDescription = "容器")]
    [Navigate(NavigateType.OneToOne, nameof(ContainerId))]
    public BdContainer Container { get; set; }

    [SugarColumn(ColumnDescription = "货主Id", IsNullable = true)]
    public long? OwnerId { get; set; }

    [SugarColumn(ColumnDescription = "货主")]
    [Navigate(NavigateType.OneToOne, nameof(OwnerId))]
    public BdOwner Owner { get; set; }

    /// <summary>
    /// Links the combined auxiliary property value, whose Number and Name are stored on
    /// BdAuxPropValue.
    /// </summary>
    [SugarColumn(ColumnDescription = "辅助属性值Id", IsNullable = true)]
    public long? AuxPropValueId { get; set; }

    [SugarColumn(ColumnDescription = "辅助属性值")]
    [Navigate(NavigateType.OneToOne, nameof(AuxPropValueId))]
    public BdAuxPropValue AuxPropValue { get; set; }

    /// <summary>
    /// Warehouse, area and location are separate nullable ids, so a barcode can be placed at
    /// warehouse level only or not placed at all.
    /// </summary>
    [SugarColumn(ColumnDescription = "仓库Id", IsNullable = true)]
    public long? WarehouseId { get; set; }

    [SugarColumn(ColumnDescription = "仓库")]
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }

    [SugarColumn(ColumnDescription = "库区Id", IsNullable = true)]
    public long? WhAreaId { get; set; }

    [SugarColumn(ColumnDescription = "库区")]
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }

    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }

    [SugarColumn(ColumnDescription = "供应商Id", IsNullable = true)]
    public long? SupplierId { get; set; }

    [SugarColumn(ColumnDescription = "供应商")]
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }

    [SugarColumn(ColumnDescription = "客户Id", IsNullable = true)]
    public long? CustomerId { get; set; }

    [SugarColumn(ColumnDescription = "客户")]
    [Navigate(NavigateType.OneToOne, nameof(CustomerId))]
    public BdCustomer Customer { get; set; }

    /// <summary>
    /// CurOperNo is the operation sequence number and CurOperId the operation record, loaded as
    /// CurOper.
    /// </summary>
    [SugarColumn(ColumnDescription = "当前工序号", IsNullable = true)]
    public int? CurOperNo { get; set; }

    [SugarColumn(ColumnDescription = "当前工序Id", IsNullable = true)]
    public long? CurOperId { get; set; }

    [SugarColumn(ColumnDescription = "当前工序")]
    [Navigate(NavigateType.OneToOne, nameof(CurOperId))]
    public EngOper CurOper { get; set; }

    /// <summary>
    /// Two order-entry ids, the current one and the one an operation report was booked against, and
    /// neither has a navigation property.
    /// </summary>
    [SugarColumn(ColumnDescription = "当前制令单分录Id", IsNullable = true)]
    public long? CurMiEntryId { get; set; }

    [SugarColumn(ColumnDescription = "报工制令单分录Id", IsNullable = true)]
    public long? OperReportMiEntryId { get; set; }

    /// <summary>
    /// Free text of up to 16 characters rather than an enum.
    /// </summary>
    [SugarColumn(ColumnDescription = "良品/不良", Length = 16, IsNullable = true)]
    public string OkNg { get; set; }

    [SugarColumn(ColumnDescription = "是否返修", IsNullable = true)]
    public bool? IsRepair { get; set; }

    /// <summary>
    /// The LastExec fields match the first six Src fields in type and length, and they describe the
    /// latest document that acted on the barcode rather than its source.
    /// </summary>
    [SugarColumn(ColumnDescription = "最后执行单据标识", Length = 128, IsNullable = true)]
    public string? LastExecBillKey { get; set; }

    [SugarColumn(ColumnDescription = "最后执行单据编号", Length = 64, IsNullable = true)]
    public string LastExecBillNo { get; set; }

    [SugarColumn(ColumnDescription = "最后执行单据类型", Length = 64, IsNullable = true)]
    public string LastExecBillType { get; set; }

    [SugarColumn(ColumnDescription = "最后执行单据分录序号", IsNullable = true)]
    public int? LastExecBillEntrySeq { get; set; }

    [SugarColumn(ColumnDescription = "最后执行单据Id", IsNullable = true)]
    public long? LastExecBillId { get; set; }

    [SugarColumn(ColumnDescription = "最后执行单据分录Id", IsNullable = true)]
    public long? LastExecBillEntryId { get; set; }

    /// <summary>
    /// A required int, while the last-print time, user id and user name are nullable.
    /// </summary>
    [SugarColumn(ColumnDescription = "已打印数量")]
    public int PrintedQty { get; set; }

    [SugarColumn(ColumnDescription = "最后打印时间", IsNullable = true)]
    public DateTime? LastPrintTime { get; set; }

    [SugarColumn(ColumnDescription = "最后打印者Id", IsNullable = true)]
    public long? LastPrintUserId { get; set; }

    [SugarColumn(ColumnDescription = "最后打印者名称", Length = 64, IsNullable = true)]
    public string LastPrintUserName { get; set; }

    /// <summary>
    /// Package number and serial number are plain strings of up to 64 characters, and neither links
    /// to BarPackage.
    /// </summary>
    [SugarColumn(ColumnDescription = "箱号", Length = 64, IsNullable = true)]
    public string PackageNo { get; set; }

    [SugarColumn(ColumnDescription = "序列号", Length = 64, IsNullable = true)]
    public string SerialNum { get; set; }

    [SugarColumn(ColumnDescription = "创建者账号", Length = 64, IsNullable = true)]
    public string CreateUserAccount { get; set; }

    /// <summary>
    /// Allows up to 512 characters, the longest text column in this class.
    /// </summary>
    [SugarColumn(ColumnDescription = "备注", Length = 512, IsNullable = true)]
    public string Memo { get; set; }

    /// <summary>
    /// A required flag, so an object saved without setting it is stored as false.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否已完工")]
    public bool IsFinished { get; set; }

    /// <summary>
    /// Nullable id of the enclosing package with no Navigate attribute, so the package is not
    /// loaded with the barcode.
    /// </summary>
    [SugarColumn(ColumnDescription = "所属包装Id", IsNullable = true)]
    public long? ParentPackageId { get; set; }
}
