/*
 * Reads barcode records with their navigation collections, optionally filtered by a barcode
 * substring. It then merges them in memory into one row per work bill number, material id and
 * batch number, summing Qty. PageAsync pages that merged list, and ExportByQuery calls it with one
 * large page and writes the result to Excel.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.ExporterAndImporter.Core;
using Mapster;
using NewLife.Net;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 2D1成品库存表 => 按工单号和产品编码和批次编码三组统计合计数量
/// </summary>
[ApiDescriptionSettings(new[] { "默认业务分组" }, Name = "Proj2D1ProductInventoryReport", Order = 100)]
public class Proj2D1ProductInventoryReportService : IDynamicApiController, ITransient
{
    public SqlSugarRepository<BdBarcode> Rep { get; }
    protected IServiceProvider ServiceProvider { get; }

    public Proj2D1ProductInventoryReportService(IServiceProvider serviceProvider, SqlSugarRepository<BdBarcode> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }


    public async Task<SqlSugarPagedList<Proj2D1ProductInventoryReportOutput>> PageAsync(Proj2D1ProductInventoryReportInput input)
    {
        // All matching rows are loaded before merging, so the database returns the full set
        // regardless of the page requested.
        var all = await Rep.AsQueryable().IncludeNavCol()
            .WhereIF(!string.IsNullOrEmpty(input.Number),
                u => u.Barcode.Contains(input.Number))
            .Select<Proj2D1ProductInventoryReportOutput>()
            .ToListAsync();

        var result = new List<Proj2D1ProductInventoryReportOutput>();
        all.ForEach(item =>
        {
            // Linear search over rows already merged. For example, rows (W1, M1, B1, 5) and (W1,
            // M1, B1, 3) become one row with Qty 8. Warehouse and location fields stay as on the
            // first row seen for each key.
            var r = result.Where(f => f.WorkBillNo == item.WorkBillNo && f.MaterialId == item.MaterialId && f.BatchNo == item.BatchNo).FirstOrDefault();
            if (r != null)
            {
                r.Qty += item.Qty;
            }
            else
            {
                result.Add(item);
            }
        });
        // Paging happens after merging, so page size and total count refer to merged rows.
        return result.ToPagedList(input.Page, input.PageSize);
    }

    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(Proj2D1ProductInventoryReportInput input)
    {

        // Export always reads the first page of up to 50000 merged rows, overwriting any paging
        // the caller sent.
        input.Page = 1;
        input.PageSize = 50000;

        var list = (await PageAsync(input)).Items.ToList();

        var exporter = new ExcelExporter();
        var bytes = await exporter.ExportAsByteArray(list);
        var fileName = L.Text["2D1成品库存_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
        return new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        { FileDownloadName = fileName };
    }

}
