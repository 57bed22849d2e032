/*
 * Defines the filter input and row output of the turnover-days report and exports that report to
 * Excel. StkTurnoverDaysReportInput adds a bill-date range and warehouse, customer and material
 * number and name filters to the standard paging input. ExportByQuery forces one page of up to
 * 50000 rows, passes the input to PageAsync, and writes the returned StkTurnoverDaysReportOutput
 * rows as a workbook whose columns come from the ExporterHeader attributes.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.IE.Core;
using Magicodes.ExporterAndImporter.Excel;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class StkTurnoverDaysReportInput : BasePageInput
{
    /// <summary>
    /// Both ends of the range are nullable, so a request may omit either bound.
    /// </summary>
    public DateTime? BillDateBegin { get; set; }
    public DateTime? BillDateEnd { get; set; }
    public string? WarehouseNumber { get; set; }
    public string? WarehouseName { get; set; }
    public string? CustomerNumber { get; set; }
    public string? CustomerName { get; set; }
    public string? MaterialNumber { get; set; }
    public string? MaterialName { get; set; }
}

/// <summary>
/// Each instance becomes one sheet row. Properties marked IsIgnore, which are the Id columns and
/// ProduceDate, stay in the API data but are left out of the Excel sheet, and DisplayName supplies
/// each remaining column header.
/// </summary>
public class StkTurnoverDaysReportOutput
{
    [ExporterHeader(DisplayName = "库存物料Id", IsIgnore = true)]
    public long Id { get; set; }

    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long MaterialId { get; set; }

    [ExporterHeader(DisplayName = "物料编码")]
    public string? MaterialNumber { get; set; }

    [ExporterHeader(DisplayName = "物料名称")]
    public string? MaterialName { get; set; }

    [ExporterHeader(DisplayName = "货主Id", IsIgnore = true)]
    public long OwnerId { get; set; }

    [ExporterHeader(DisplayName = "货主编码")]
    public string? OwnerNumber { get; set; }

    [ExporterHeader(DisplayName = "货主名称")]
    public string? OwnerName { get; set; }

    [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
    public long WarehouseId { get; set; }

    [ExporterHeader(DisplayName = "仓库编码")]
    public string? WarehouseNumber { get; set; }

    [ExporterHeader(DisplayName = "仓库名称")]
    public string? WarehouseName { get; set; }

    [ExporterHeader(DisplayName = "客户Id", IsIgnore = true)]
    public long CustomerId { get; set; }

    [ExporterHeader(DisplayName = "客户编码")]
    public string? CustomerNumber { get; set; }

    [ExporterHeader(DisplayName = "客户名称")]
    public string? CustomerName { get; set; }

    [ExporterHeader(DisplayName = "入库数量")]
    public decimal InboundQuantity { get; set; }

    [ExporterHeader(DisplayName = "出库订单")]
    public decimal OutboundOrder { get; set; }

    /// <summary>
    /// The yyyy-MM-dd format shows only the date in the sheet and drops any time of day.
    /// </summary>
    [ExporterHeader(DisplayName = "入库时间", Format = "yyyy-MM-dd")]
    public DateTime? InboundTime { get; set; }

    [ExporterHeader(DisplayName = "出库时间", Format = "yyyy-MM-dd")]
    public DateTime? OutboundTime { get; set; }

    [ExporterHeader(DisplayName = "生产日期", IsIgnore = true)]
    public DateTime? ProduceDate { get; set; }

    /// <summary>
    /// TurnoverDays is a nullable decimal, while ShipmentRate is a string, so the rate goes into
    /// the sheet as whatever text the row holds.
    /// </summary>
    [ExporterHeader(DisplayName = "周转天数")]
    public decimal? TurnoverDays { get; set; }

    [ExporterHeader(DisplayName = "出货率")]
    public string? ShipmentRate { get; set; }
}

[ApiDescriptionSettings("默认业务分组", Name = "StkTurnoverDaysReport", Order = 100)]
public partial class StkTurnoverDaysReportService : IDynamicApiController
{
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// The repository is over StkInStock rows, but ExportByQuery itself reads data only through
    /// PageAsync.
    /// </summary>
    private readonly SqlSugarRepository<StkInStock> _rep;

    public StkTurnoverDaysReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkInStock> rep)
    {
        _serviceProvider = serviceProvider;
        _rep = rep;
    }

    /// <summary>
    /// 按查询条件导出周转天数报表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(StkTurnoverDaysReportInput input)
    {
        // These two assignments change the caller's input, so the export holds at most 50000 rows:
        // the first page in the order PageAsync returns them.
        input.Page = 1;
        input.PageSize = 50000;
        var result = await PageAsync(input);
        var export = new ExcelExporter();
        var res = await export.ExportAsByteArray(result.Items.ToList());        
        return new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = L.Text["周转天数报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
        };
    }
}
