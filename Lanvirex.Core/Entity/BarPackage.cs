/*
 * Package row that holds barcodes, whose BarBarcode.ParentPackageId points here, and may itself
 * sit in another package through ParentPackageId, with ParentPackageIds as the path string. It
 * also keeps copied material and quantity fields, up to five barcode strings plus a verify
 * barcode, bill and customer fields, weights, an ASN text and print history.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 包装（箱）：条码通过 BarBarcode.ParentPackageId 装入，包装可再装入上级包装（ParentPackageIds 为上级路径）
/// </summary>
[SugarTable("Bar_Package", "包装")]
public class BarPackage : EntityTenant
{
    /// <summary>
    /// A plain int rather than an enum, and BarPallet declares Status the same way.
    /// </summary>
    [SugarColumn(ColumnDescription = "状态", IsNullable = true)]
    public int Status { get; set; }
    [SugarColumn(ColumnDescription = "上级包装Id", IsNullable = true)]
    public long? ParentPackageId { get; set; }
    [SugarColumn(ColumnDescription = "上级包装Id路径", IsNullable = true)]
    public string ParentPackageIds { get; set; }
    [SugarColumn(ColumnDescription = "生成交易号", IsNullable = true)]
    public long BuildTranId { get; set; }
    public string FMapNumber { get; set; }
    public string FMapName { get; set; }
    public string MaterialId { get; set; }
    [SugarColumn(ColumnDescription = "物料编码", IsNullable = true)]
    public string MaterialNumber { get; set; }
    [SugarColumn(ColumnDescription = "物料名称", IsNullable = true)]
    public string MaterialName { get; set; }
    [SugarColumn(ColumnDescription = "数量", IsNullable = true)]
    public decimal Qty { get; set; }
    [SugarColumn(ColumnDescription = "包装条码", IsNullable = true)]
    public string PackageBarcode { get; set; }
    public string PackageBarcode1 { get; set; }
    public string PackageBarcode2 { get; set; }
    public string PackageBarcode3 { get; set; }
    public string PackageBarcode4 { get; set; }
    public string PackageVerifyBarcode { get; set; }
    public string FInterId { get; set; }
    public string FBillNo { get; set; }
    /// <summary>
    /// FDate is a string, not a DateTime, so sorting and filtering on it compare text.
    /// </summary>
    public string FDate { get; set; }
    public string FCustId { get; set; }
    public string FCustNumber { get; set; }
    public string FCustName { get; set; }
    public string FCustShortName { get; set; }
    public string Memo { get; set; }
    public decimal? PackageBarQty { get; set; }
    /// <summary>
    /// PackageType and IsSendAsn are nullable enums, so rows saved without them read back as null
    /// instead of the enum's zero value.
    /// </summary>
    public PackageType? PackageType { get; set; }
    public string GalvorioPackageNo { get; set; }
    public SyncAlnedorType? IsSendAsn { get; set; }
    public string? SerialNumber { get; set; }
    public decimal? NetWeight { get; set; }
    public decimal? GrossWeight { get; set; }
    public DateTime? GalvorioPackageNoBindDate { get; set; }
    public string SourceBillNo { get; set; }
    public string? FMapId { get; set; }
    public string SourceBillId { get; set; }
    public string SourceBillEntryId { get; set; }
    /// <summary>
    /// Print history, where PrintedQty counts prints and the LastPrint fields hold the latest one.
    /// </summary>
    public int PrintedQty { get; set; }
    public DateTime? LastPrintTime { get; set; }
    public string LastPrintUserName { get; set; }
    public long? LastPrintUserId { get; set; }
    public string Asn { get; set; }
    public DateTime? ProduceDate { get; set; }
}
