/*
 * Defines the filter input, the export row and a service for a finished-goods shipment trace
 * report. PageAsync starts from stocking-notice barcode entries and keeps only those whose
 * production work order has IsMotionDirect set to Yes. It then applies each filter the caller
 * supplied, projects each barcode entry into one output row, sorts newest first and pages the
 * result. ExportByQuery reruns PageAsync on a single large page and writes those rows to an xlsx
 * file, so the export uses the same filters as the on-screen report.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using System.ComponentModel;

namespace Lanvirex.Application;

#region 输入参数

/// <summary>
/// String filters that are null or empty are skipped, and any others match as substrings. Both
/// dates bound the stocking notice order's CreateTime, which is also the row's ShipTime.
/// </summary>
public class ProjProductShipReportInput : BasePageInput
{
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 批次号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 源单号
    /// </summary>
    public string SrcBillNo { get; set; }

    /// <summary>
    /// 外部系统单号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 工单单号
    /// </summary>
    public string WorkBillNo { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 订单开始日期
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 订单截止日期
    /// </summary>
    public DateTime? DateEnd { get; set; }
}
#endregion

#region 输出参数

/// <summary>
/// 成品发货追溯报表
/// </summary>
public class ProjProductShipReportOutput
{
    /// <summary>
    /// Each DisplayName becomes the Excel column header when ExcelExporter writes these rows.
    /// </summary>
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    [ExporterHeader(DisplayName = "批次")]
    public string BatchNo { get; set; }

    /// <summary>
    /// Copied from the barcode entry's own Qty, so each row is the quantity on one barcode, not an
    /// order total.
    /// </summary>
    [ExporterHeader(DisplayName = "数量")]
    public decimal? Qty { get; set; }

    [ExporterHeader(DisplayName = "工单号")]
    public string WorkBillNo { get; set; }

    [ExporterHeader(DisplayName = "源单号")]
    public string SrcBillNo { get; set; }

    [ExporterHeader(DisplayName = "外部系统单号")]
    public string EsBillNo { get; set; }

    /// <summary>
    /// Taken from the stocking notice order's CreateTime; it is the sort key and the field the date
    /// filters test.
    /// </summary>
    [ExporterHeader(DisplayName = "发货时间")]
    public DateTime? ShipTime { get; set; }

    [ExporterHeader(DisplayName = "客户")]
    public string CustomerName { get; set; }
}
#endregion

/// <summary>
/// 成品发货追溯报表服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProductShipReport", Order = 100)]
public class ProjProductShipReporttService : IDynamicApiController, ITransient
{
    /// <summary>
    /// Only this repository's Context is used, to query stocking-notice barcode entries rather than
    /// this entity type.
    /// </summary>
    public SqlSugarRepository<StkTransferBarcodeEntry> Rep { get; }

    protected IServiceProvider ServiceProvider { get; }

    public ProjProductShipReporttService(IServiceProvider serviceProvider, SqlSugarRepository<StkTransferBarcodeEntry> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    /// <summary>
    /// 分页查询
    /// </summary>
    public async Task<SqlSugarPagedList<ProjProductShipReportOutput>> PageAsync(ProjProductShipReportInput input)
    {
        // Mapper fills the StockingNoticeOrderEntry navigation through the first item of its link
        // collection, and the navigation paths in the filters and projection depend on it. The
        // end-date filter uses "< DateEnd + 1 day", so a DateEnd at midnight of day D admits every
        // time on D. If DateEnd carries a time such as 15:00, the cutoff becomes 15:00 the next
        // day.
        return await Rep.Context.Queryable<StkStockingNoticeOrderBarcodeEntry>()
                         .Mapper(u => u.StockingNoticeOrderEntry, v => v.StockingNoticeOrderEntry_Link.FirstOrDefault().ProdWorkOrderEntryId)
                         .Where(u => u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.IsMotionDirect == AllowEnum.Yes)
                         .WhereIF(!string.IsNullOrEmpty(input.SrcBillNo), u => u.StockingNoticeOrderEntry.StockingNoticeOrder.BillNo.Contains(input.SrcBillNo))
                         .WhereIF(!string.IsNullOrEmpty(input.WorkBillNo), u => u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.BillNo.Contains(input.WorkBillNo))
                         .WhereIF(!string.IsNullOrEmpty(input.EsBillNo), u => u.StockingNoticeOrderEntry.EsBillNo.Contains(input.EsBillNo))
                         .WhereIF(input.DateBegin != null, u => u.StockingNoticeOrderEntry.StockingNoticeOrder.CreateTime >= input.DateBegin)
                         .WhereIF(input.DateEnd != null, u => u.StockingNoticeOrderEntry.StockingNoticeOrder.CreateTime < input.DateEnd.Value.AddDays(1))
                         .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), u => u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.BdMaterial.Number.Contains(input.MaterialNumber))
                         .WhereIF(!string.IsNullOrEmpty(input.MaterialName), u => u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.BdMaterial.Name.Contains(input.MaterialName))
                         .WhereIF(!string.IsNullOrEmpty(input.BatchNo), u => u.LotNumber.Contains(input.BatchNo))
                         .WhereIF(!string.IsNullOrEmpty(input.CustomerName), u => u.StockingNoticeOrderEntry.StockingNoticeOrder.BdCustomer.Name.Contains(input.CustomerName))
                         .Select(u => new ProjProductShipReportOutput
                         {
                             SrcBillNo = u.StockingNoticeOrderEntry.StockingNoticeOrder.BillNo,
                             WorkBillNo = u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.BillNo,
                             EsBillNo = u.StockingNoticeOrderEntry.EsBillNo,
                             MaterialNumber = u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.BdMaterial.Number,
                             MaterialName = u.StockingNoticeOrderEntry.ProdWorkOrderEntry.ProductWorkOrder.BdMaterial.Name,
                             BatchNo = u.LotNumber,
                             ShipTime = u.StockingNoticeOrderEntry.StockingNoticeOrder.CreateTime,
                             CustomerName = u.StockingNoticeOrderEntry.StockingNoticeOrder.BdCustomer.Name,
                             Qty = u.Qty
                         })
                         .OrderByDescending(u => u.ShipTime)
                         .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 查询数据并导出Excel
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProjProductShipReportInput input)
    {
        // The caller's paging is overwritten, so the export always reads page 1 of up to 50000
        // rows. Matching rows beyond that count are left out of the file.
        input.Page = 1;
        input.PageSize = 50000;

        var res = await PageAsync(input);

        // ExcelExporter builds the workbook in memory from the output rows, using the
        // ExporterHeader attributes for column headers.
        var bytes = await new ExcelExporter().ExportAsByteArray(res.Items.ToList());

        // L.Text localizes the name template and fills {0} with the server's local time as 14
        // digits (yyyyMMddHHmmss), which keeps the names of repeated exports apart.
        var fileName = L.Text["成品发货追溯报表_{0}.xlsx", $"{DateTimeOffset.Now:yyyyMMddHHmmss}"];
        // The xlsx MIME type and FileDownloadName make the browser save the bytes as a named
        // spreadsheet attachment.
        return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") { FileDownloadName = fileName });
    }
}
