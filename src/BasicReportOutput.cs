/*
 * Defines the row shapes for two reports and the filter for the second. The Magicodes
 * ExporterHeader attribute on each property sets the Excel column heading. IsIgnore keeps the id
 * and other marked columns out of the workbook, and Format prints dates as year-month-day.
 * BasicReportOutput is both the page result and the export row of the outbound detail report, so a
 * column added here appears in both once the service fills it. StkDailyInventoryReportOutput pairs
 * with StkDailyInventoryReportOutputInput, which adds material and warehouse text filters to the
 * paging fields of BasePageInput.
 */
using Admin.NET.Core;
using Furion.DataValidation;
using Furion.DynamicApiController;
using System;
using System.ComponentModel.DataAnnotations;

using System.ComponentModel;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// One row per outbound day, warehouse, channel and material once the service has grouped the
/// lines; the warehouse fields appear under 区域 headings in the workbook.
/// </summary>
public class BasicReportOutput
{
    [ExporterHeader(DisplayName = "Id", IsIgnore = true)]
    public long? Id { get; set; }
    [ExporterHeader(DisplayName = "区域Id", IsIgnore = true)]
    public long? WarehouseId { get; set; }
    [ExporterHeader(DisplayName = "区域编码")]
    public string WarehouseNumber { get; set; }
    [ExporterHeader(DisplayName = "区域名称")]
    public  string WarehouseName { get; set; }
    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long? MaterialId { get; set; }
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }
    [ExporterHeader(DisplayName = "渠道Id", IsIgnore = true)]
    public long? CustomerId { get; set; }
    [ExporterHeader(DisplayName = "渠道编码")]
    public string CustomerNumber { get; set; }
    [ExporterHeader(DisplayName = "渠道名称")]
    public string CustomerName { get; set; }
    [ExporterHeader(DisplayName = "服务费单价")]
    public decimal? ServiceFeePrice { get; set; }
    [ExporterHeader(DisplayName = "生产日期", IsIgnore = true)]
    public DateTime? ProduceDate { get; set; }
    [ExporterHeader(DisplayName = "入库日期" , Format ="yyyy-MM-dd")]
    public DateTime? InboundDate { get; set; }
    [ExporterHeader(DisplayName = "出库日期" , Format ="yyyy-MM-dd")]
    public DateTime? OutboundDate { get; set; }
    [ExporterHeader(DisplayName = "标准装箱量")]
    public decimal? StandardPackingQuantity { get; set; }
    /// <summary>
    /// Box quantities are decimals rather than whole boxes: the service divides pieces by
    /// StandardPackingQuantity without rounding, so 30 pieces at 12 per box is 2.5.
    /// </summary>
    [ExporterHeader(DisplayName = "出库订单数量（盒）")]
    public decimal? OrderBoxQuantity { get; set; }
    [ExporterHeader(DisplayName = "出库订单数量（件）")]
    public decimal? OrderPieceQuantity { get; set; }
    [ExporterHeader(DisplayName = "出库实际数量（盒）")]
    public decimal? ActualBoxQuantity { get; set; }
    [ExporterHeader(DisplayName = "出库实际数量（件）")]
    public decimal? ActualPieceQuantity { get; set; }
    [ExporterHeader(DisplayName = "挑选报损数量")]
    public decimal? SelectedDamagedQuantity { get; set; }
    [ExporterHeader(DisplayName = "入库报损")]
    public decimal? InboundDamaged { get; set; }
    [ExporterHeader(DisplayName = "抽检数量")]
    public decimal? SamplingQuantity { get; set; }
    [ExporterHeader(DisplayName = "样品数量")]
    public decimal? SampleQuantity { get; set; }
    [ExporterHeader(DisplayName = "试吃数量")]
    public decimal? TasteQuantity { get; set; }
    /// <summary>
    /// Held as text with a percent sign, for example "83.33%", so the workbook shows the rate
    /// exactly as the service formatted it rather than as a number.
    /// </summary>
    [ExporterHeader(DisplayName = "履约率")]
    public string FulfillmentRate { get; set; }
    [ExporterHeader(DisplayName = "损耗率")]
    public string LossRate { get; set; }
    [ExporterHeader(DisplayName = "服务费")]
    public decimal? ServiceFee { get; set; }
}

/// <summary>
/// Inventory row carrying a material, its production date and a warehouse, with the stock quantity
/// and yesterday's and seven-day order figures; the id columns are left out on export.
/// </summary>
public class StkDailyInventoryReportOutput
{
    [ExporterHeader(DisplayName = "库存物料Id", IsIgnore = true)]
    public long Id { get; set; }
    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long MaterialId { get; set; }
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }
    [ExporterHeader(DisplayName = "生产日期" , Format = "yyyy-MM-dd")]
    public DateTime? ProduceDate { get; set; }
    [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
    public long WarehouseId { get; set; }
    [ExporterHeader(DisplayName = "仓库编码")]
    public string WarehouseNumber { get; set; }
    [ExporterHeader(DisplayName = "仓库名称")]
    public string WarehouseName { get; set; }
    [ExporterHeader(DisplayName = "数量")]
    public decimal Qty { get; set; }
    [ExporterHeader(DisplayName = "昨日订单数")]
    public decimal? YestOrderQty { get; set; }
    [ExporterHeader(DisplayName = "7日订单数")]
    public decimal? SevenDayOrderQty { get; set; }
    [ExporterHeader(DisplayName = "7日日均")]
    public decimal? SevenDayAvgQty { get; set; }
}


/// <summary>
/// Filter for the inventory report: the four text fields sit on top of the page number and page
/// size inherited from BasePageInput.
/// </summary>
public class StkDailyInventoryReportOutputInput : BasePageInput
{
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string WarehouseNumber { get; set; }
    public string WarehouseName { get; set; }
}
