/*
 * Holds the filter inputs and result rows for two stock reports, one on material shortage and one
 * on material validity. Each input class adds string filter values to the paging fields it
 * inherits from BasePageInput, and each output class is one report row. ExporterHeader attributes
 * on the output properties set the column header used when rows are exported. Properties marked
 * IsIgnore = true, such as ids, batch number and warehouse name, stay on the object but are left
 * out of the exported file.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// Filter values for the shortage report; page number and size come from BasePageInput.
/// </summary>
public class StkMaterialShortageReportInput : BasePageInput
{
    public string MaterialNumber { get; set; }

    public string MaterialName { get; set; }

    public string BatchNo { get; set; }

    public string OwnerNumber { get; set; }

    public string OwnerName { get; set; }

    public string WarehouseNumber { get; set; }

    public string WarehouseName { get; set; }
}

/// <summary>
/// One shortage report row, whose hidden Id is labelled as an outbound notice id rather than a
/// stock record id.
/// </summary>
public class StkMaterialShortageReportOutput
{
    [ExporterHeader(IsIgnore = true, DisplayName = "出库通知单Id")]
    public long Id { get; set; }

    [ExporterHeader(DisplayName = "单据编号")]
    public string BillNo { get; set; }

    [ExporterHeader(DisplayName = "单据类型")]
    public string BillType { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "物料Id")]
    public long MaterialId { get; set; }

    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// BatchNo can be filtered on through the input class but is not written to the exported file.
    /// </summary>
    [ExporterHeader(IsIgnore = true, DisplayName = "批号")]
    public string BatchNo { get; set; }

    [ExporterHeader(DisplayName = "生产日期")]
    public DateTime? ProduceDate { get; set; }

    [ExporterHeader(DisplayName = "有效期至")]
    public DateTime? ExpiryDate { get; set; }

    [ExporterHeader(DisplayName = "数量")]
    public decimal Qty { get; set; }

    [ExporterHeader(DisplayName = "分配数量")]
    public decimal AllocateQty { get; set; }

    [ExporterHeader(DisplayName = "已出库数量")]
    public decimal OutQty { get; set; }

    /// <summary>
    /// Stored as given; this class does not compute it from Qty, AllocateQty or OutQty.
    /// </summary>
    [ExporterHeader(DisplayName = "剩余出库数量")]
    public decimal RemainOutQty { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "仓库Id")]
    public long WarehouseId { get; set; }

    [ExporterHeader(DisplayName = "仓库编码")]
    public string WarehouseNumber { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "仓库名称")]
    public string WarehouseName { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "货主Id")]
    public long OwnerId { get; set; }

    [ExporterHeader(DisplayName = "货主编码")]
    public string OwnerNumber { get; set; }

    [ExporterHeader(DisplayName = "货主名称")]
    public string OwnerName { get; set; }
}

/// <summary>
/// Carries the same seven filter strings as StkMaterialShortageReportInput, plus inherited paging.
/// </summary>
public class StkMaterialValidityReportInput : BasePageInput
{
    public string MaterialNumber { get; set; }

    public string MaterialName { get; set; }

    public string BatchNo { get; set; }

    public string OwnerNumber { get; set; }

    public string OwnerName { get; set; }

    public string WarehouseNumber { get; set; }

    public string WarehouseName { get; set; }
}

/// <summary>
/// One validity report row, whose hidden Id is labelled as a stock material id.
/// </summary>
public class StkMaterialValidityReportOutput
{
    [ExporterHeader(IsIgnore = true, DisplayName = "库存物料Id")]
    public long Id { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "物料Id")]
    public long MaterialId { get; set; }

    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "批号")]
    public string BatchNo { get; set; }

    [ExporterHeader(DisplayName = "生产日期")]
    public DateTime? ProduceDate { get; set; }

    [ExporterHeader(DisplayName = "有效期至")]
    public DateTime? ExpiryDate { get; set; }

    [ExporterHeader(DisplayName = "数量")]
    public decimal Qty { get; set; }

    /// <summary>
    /// A whole number rather than a date, unlike ExpiryDate; its unit is set by the code that fills
    /// the row.
    /// </summary>
    [ExporterHeader(DisplayName = "到期时间")]
    public long ExpirationDate { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "仓库Id")]
    public long WarehouseId { get; set; }

    [ExporterHeader(DisplayName = "仓库编码")]
    public string WarehouseNumber { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "仓库名称")]
    public string WarehouseName { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "货主Id")]
    public long OwnerId { get; set; }

    [ExporterHeader(DisplayName = "货主编码")]
    public string OwnerNumber { get; set; }

    [ExporterHeader(DisplayName = "货主名称")]
    public string OwnerName { get; set; }
}
