/*
 * Flat barcode record for documents from an outside system. Stock, location, material, unit,
 * supplier, customer, workshop, organization and owner are each kept as outside Id, Number and
 * Name strings, with no Navigate properties at all. Besides stock state and status it carries
 * packaging membership, source-bill references, shelf-life data, print and disuse history, and ten
 * nullable extension slots each for decimals, dates and flags plus ten string slots. Related rows
 * are found by comparing these strings or the numeric package and inspection ids.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码（外部系统单据生成的条码），物料、仓库等以外部系统的 Id/编码/名称保存
/// </summary>
[SugarTable("Bar_Barcode", "条码")]
public class BarBarcode : EntityTenant
{
    public string StockId { get; set; }
    [SugarColumn(ColumnDescription = "仓库编码", IsNullable = true)]
    public string StockNumber { get; set; }
    public string StockName { get; set; }
    public string StockLocId { get; set; }
    [SugarColumn(ColumnDescription = "仓位编码", IsNullable = true)]
    public string StockLocNumber { get; set; }
    public string StockLocName { get; set; }
    /// <summary>
    /// Current quantity, while SourceQty further down is a separate nullable decimal.
    /// </summary>
    [SugarColumn(ColumnDescription = "数量", IsNullable = true)]
    public decimal Qty { get; set; }
    /// <summary>
    /// IsInStock is the present state and IsOnceInStock a separate flag for whether the barcode was
    /// ever in stock; BarBarcodeLog keeps both with their prior values.
    /// </summary>
    public bool IsInStock { get; set; }
    public bool IsOnceInStock { get; set; }
    public BarcodeType BarcodeType { get; set; }
    /// <summary>
    /// The source bill is named by a key plus header Id, entry Id, number and entry sequence, all
    /// kept as strings.
    /// </summary>
    public string SourceBillKey { get; set; }
    public string SourceBillId { get; set; }
    public string SourceBillEntryId { get; set; }
    [SugarColumn(ColumnDescription = "源单编号", IsNullable = true)]
    public string SourceBillNo { get; set; }
    public string MaterialId { get; set; }
    [SugarColumn(ColumnDescription = "物料编码", IsNullable = true)]
    public string MaterialNumber { get; set; }
    [SugarColumn(ColumnDescription = "物料名称", IsNullable = true)]
    public string MaterialName { get; set; }
    public string MaterialShortNumber { get; set; }
    public string MaterialSpec { get; set; }
    public string UnitId { get; set; }
    public string UnitNumber { get; set; }
    public string UnitName { get; set; }
    [SugarColumn(ColumnDescription = "批号", IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// Control flags for batch, serial number and shelf life, with ExpPeriod as a length counted in
    /// the ExpUnit set further down.
    /// </summary>
    public bool IsBatchManage { get; set; }
    public bool IsSnManage { get; set; }
    public bool IsKfPeriod { get; set; }
    public int ExpPeriod { get; set; }
    /// <summary>
    /// ProduceDate and ExpiryDate are nullable, so a barcode without shelf-life dates keeps both
    /// null.
    /// </summary>
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string SupplierId { get; set; }
    public string SupplierNumber { get; set; }
    public string SupplierName { get; set; }
    public string AuxPropId { get; set; }
    public string AuxPropNumber { get; set; }
    public string AuxPropName { get; set; }
    public DateTime? SourceBillDate { get; set; }
    /// <summary>
    /// Id of the BarPackage holding this barcode, and null when the barcode is not in a package.
    /// </summary>
    [SugarColumn(ColumnDescription = "所属包装Id", IsNullable = true)]
    public long? ParentPackageId { get; set; }
    [SugarColumn(ColumnDescription = "条码状态", IsNullable = true)]
    public BarcodeStatus Status { get; set; }
    public string WorkShopId { get; set; }
    public string WorkShopNumber { get; set; }
    public string WorkShopName { get; set; }
    /// <summary>
    /// SourceBillEntrySeq is a string here, unlike the integer entry sequence on BdBarcode.
    /// </summary>
    public string SourceBillEntrySeq { get; set; }
    /// <summary>
    /// InspectionDataId links by number, while InspectionDataStatus is free text.
    /// </summary>
    public long? InspectionDataId { get; set; }
    public string InspectionDataStatus { get; set; }
    [SugarColumn(ColumnDescription = "条码", IsNullable = true)]
    public string Barcode { get; set; }
    /// <summary>
    /// Shares its name with the BarPackage column, and here it is a non-nullable long.
    /// </summary>
    [SugarColumn(ColumnDescription = "生成交易号", IsNullable = true)]
    public long BuildTranId { get; set; }
    public string CustomerId { get; set; }
    public string CustomerNumber { get; set; }
    public string CustomerName { get; set; }
    public ExpUnit ExpUnit { get; set; }
    /// <summary>
    /// PrintedQty counts prints, while LastPrintTime, LastPrintUserName and LastPrintUserId hold
    /// only the latest one.
    /// </summary>
    [SugarColumn(ColumnDescription = "已打印数量", IsNullable = true)]
    public int PrintedQty { get; set; }
    public DateTime? LastPrintTime { get; set; }
    public string LastPrintUserName { get; set; }
    /// <summary>
    /// PressLineDataId, WeldingDataId and ZfPackDetailsId are nullable numeric ids to other
    /// records, with no navigation declared.
    /// </summary>
    public long? PressLineDataId { get; set; }
    public long? WeldingDataId { get; set; }
    public decimal? SourceQty { get; set; }
    public string Version { get; set; }
    public string FHelpCode { get; set; }
    public string CustomerBillNo { get; set; }
    public string FMapId { get; set; }
    public string FMapNumber { get; set; }
    public string FMapName { get; set; }
    public decimal? GrossWeight { get; set; }
    public decimal? NetWeight { get; set; }
    public string CusProjectNo { get; set; }
    public string TortaviaApplicant { get; set; }
    public string TortaviaBuyer { get; set; }
    public string CustomerProject { get; set; }
    public string ProductionStage { get; set; }
    public string FuncKey { get; set; }
    public string LastExecBillKey { get; set; }
    public string LastExecBillId { get; set; }
    public string ZteApplicant { get; set; }
    public string ZteBuyer { get; set; }
    public long? ZfPackDetailsId { get; set; }
    public string ConverProductDate1 { get; set; }
    public string ConverProductDate2 { get; set; }
    public DateTime? CyDate { get; set; }
    public string ConverCyDate { get; set; }
    public DateTime? DdDate { get; set; }
    public string ConverDdDate { get; set; }
    public string Ex1 { get; set; }
    public DateTime? BarcodeExpiryDate { get; set; }
    public long? LastPrintUserId { get; set; }
    /// <summary>
    /// DisuseTime, DisuseUserId and DisuseUserName record when and by whom the barcode was disused.
    /// </summary>
    public DateTime? DisuseTime { get; set; }
    public long? DisuseUserId { get; set; }
    public string DisuseUserName { get; set; }
    /// <summary>
    /// ParentPackage and ParentPackageIds keep the enclosing package and its path as strings beside
    /// the numeric ParentPackageId.
    /// </summary>
    public string ParentPackage { get; set; }
    public string ParentPackageIds { get; set; }
    /// <summary>
    /// Organization and owner are again stored as outside Id, Number and Name strings.
    /// </summary>
    public string OrgId { get; set; }
    public string OrgNumber { get; set; }
    public string OrgName { get; set; }
    public string OwnerId { get; set; }
    public string OwnerNumber { get; set; }
    public string OwnerName { get; set; }
    public bool IsSend { get; set; }
    public bool IsReceive { get; set; }
    /// <summary>
    /// Ten extension slots per type follow: strings, then nullable decimals, dates and flags, plus
    /// ExtText. An unused nullable slot reads back as null.
    /// </summary>
    public string ExtStr01 { get; set; }
    public string ExtStr02 { get; set; }
    public string ExtStr03 { get; set; }
    public string ExtStr04 { get; set; }
    public string ExtStr05 { get; set; }
    public string ExtStr06 { get; set; }
    public string ExtStr07 { get; set; }
    public string ExtStr08 { get; set; }
    public string ExtStr09 { get; set; }
    public string ExtStr10 { get; set; }
    public decimal? ExtNum01 { get; set; }
    public decimal? ExtNum02 { get; set; }
    public decimal? ExtNum03 { get; set; }
    public decimal? ExtNum04 { get; set; }
    public decimal? ExtNum05 { get; set; }
    public decimal? ExtNum06 { get; set; }
    public decimal? ExtNum07 { get; set; }
    public decimal? ExtNum08 { get; set; }
    public decimal? ExtNum09 { get; set; }
    public decimal? ExtNum10 { get; set; }
    public DateTime? ExtDat01 { get; set; }
    public DateTime? ExtDat02 { get; set; }
    public DateTime? ExtDat03 { get; set; }
    public DateTime? ExtDat04 { get; set; }
    public DateTime? ExtDat05 { get; set; }
    public DateTime? ExtDat06 { get; set; }
    public DateTime? ExtDat07 { get; set; }
    public DateTime? ExtDat08 { get; set; }
    public DateTime? ExtDat09 { get; set; }
    public DateTime? ExtDat10 { get; set; }
    public bool? ExtBool01 { get; set; }
    public bool? ExtBool02 { get; set; }
    public bool? ExtBool03 { get; set; }
    public bool? ExtBool04 { get; set; }
    public bool? ExtBool05 { get; set; }
    public bool? ExtBool06 { get; set; }
    public bool? ExtBool07 { get; set; }
    public bool? ExtBool08 { get; set; }
    public bool? ExtBool09 { get; set; }
    public bool? ExtBool10 { get; set; }
    public string ExtText { get; set; }
    public string Ex3 { get; set; }
    /// <summary>
    /// Laser printing state, made up of a sent flag, the device name and a ProjLaserPrintStatus
    /// value.
    /// </summary>
    public bool IsLaserPrintSend { get; set; }
    public string DeviceName { get; set; }
    public ProjLaserPrintStatus LaserPrintStatus { get; set; }
    public string DeliveryNo { get; set; }
    public string PackageNumber { get; set; }
    public string SerialNumber { get; set; }
}
