/*
 * Exports the daily inventory report to an Excel workbook. The request's filters are reused, but
 * paging is overridden so one call fetches up to 50000 rows through PageAsync, and the Magicodes
 * Excel exporter turns those rows into the workbook.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 每日库存报表服务 🧩
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkDailyInventoryReport", Order = 100)]
public partial class StkDailyInventoryReportService : IDynamicApiController
{
    private readonly IServiceProvider _serviceProvider;
    private readonly SqlSugarRepository<StkInventory> _rep;

    public StkDailyInventoryReportService(
        IServiceProvider serviceProvider,
        SqlSugarRepository<StkInventory> rep)
    {
        _serviceProvider = serviceProvider;
        _rep = rep;
    }

    /// <summary>
    /// 按查询条件导出每日库存报表 📥
    /// </summary>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(StkDailyInventoryReportOutputInput input)
    {
        // Page and PageSize are overwritten on the caller's input object, so matching rows beyond
        // the first 50000 are left out of the file.
        input.Page = 1;
        input.PageSize = 50000;
        var result = await PageAsync(input);
        var export = new Magicodes.ExporterAndImporter.Excel.ExcelExporter();
        var res = await export.ExportAsByteArray(result.Items.ToList());
        // The file name carries a local-time yyyyMMddHHmmss stamp, so exports made in different
        // seconds get distinct names.
        return new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = L.Text["每日库存报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
        };
    }
}
