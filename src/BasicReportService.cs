/*
 * Builds the outbound detail report. Outbound headers matching the date, warehouse and channel
 * filters are loaded with their lines and materials, and a second query fetches the ordered
 * quantities of the out-notice lines they came from. Each line becomes a flat row, and the rows
 * are grouped by outbound day, warehouse, channel and material. Each group gets sums and a
 * fulfillment rate of actual over ordered boxes times 100, rounded to two places, with "0%" when
 * nothing was ordered; for example, 5 of 6 boxes gives "83.33%". The list is then paged in memory,
 * and ExportByQuery reuses PageAsync with one large page, so both endpoints share the same
 * filtering and grouping.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Furion.Localization;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 基础报表 (出库明细报表)
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BasicReport", Order = 100)]
public class BasicReportService : IDynamicApiController
{
    private readonly IServiceProvider _serviceProvider;
    private readonly SqlSugarRepository<StkOutStock> _rep;

    /// <summary>
    /// Both dependencies come from the container, and PageAsync also uses the repository's Context
    /// to query out-notice lines.
    /// </summary>
    public BasicReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkOutStock> rep)
    {
        _serviceProvider = serviceProvider;
        _rep = rep;
    }

    /// <summary>
    /// 分页查询基础报表 - 出库明细报表
    /// 数据源的粒度: 出库日期-区域-渠道-物料
    /// </summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<BasicReportOutput>> PageAsync(BasicReportInput input)
    {
        // 查询出库主表
        var outQuery = _rep.AsQueryable()
            .WhereIF(input.BillDateBegin.HasValue, s => s.Date >= input.BillDateBegin)
            .WhereIF(input.BillDateEnd.HasValue, s => s.Date <= input.BillDateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), s => s.Warehouse.Number.Contains(input.WarehouseNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WarehouseName), s => s.Warehouse.Name.Contains(input.WarehouseName))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerNumber), s => s.Customer.Number.Contains(input.CustomerNumber))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerName), s => s.Customer.Name.Contains(input.CustomerName))
            .Includes(s => s.Entries, e => e.Material);

        // Loads every matching outbound header with its lines into memory; the date range,
        // warehouse and channel are filtered in the database, the material on the lines below, and
        // all grouping and paging below happen in process.
        var outDetails = await outQuery
            .Select(s => new
            {
                s.WarehouseId,
                WarehouseNumber = s.Warehouse.Number,
                WarehouseName = s.Warehouse.Name,
                BillDate = s.Date,
                s.CustomerId,
                CustomerNumber = s.Customer.Number,
                CustomerName = s.Customer.Name,
                scl = s.Entries
            })
            .ToListAsync();

        // The ordered quantity of a line is that of the out-notice line it was made from; a notice
        // line shipped by several outbound lines of one day counts once on that day.
        var noticeEntryIds = outDetails.SelectMany(h => h.scl).Where(l => l.SrcBillKey == nameof(StkOutNotice) && l.SrcBillEntryId != null)
            .Select(l => l.SrcBillEntryId!.Value).Distinct().ToList();
        // Loads only the notice lines referenced by the fetched outbound lines and keys their Qty
        // by EntryId. An id with no matching notice line is absent from the dictionary, so
        // GetValueOrDefault below gives the default value for it.
        var orderedQtys = (await _rep.Context.Queryable<StkOutNoticeEntry>().Where(e => noticeEntryIds.Contains(e.EntryId)).ToListAsync())
            .ToDictionary(e => e.EntryId, e => e.Qty);
        // Records each (outbound day, notice line id) pair already counted, so a notice line's
        // ordered quantity is added only to the first outbound line of that day.
        var countedNoticeEntries = new HashSet<(DateTime, long)>();

        // 展开出库明细
        var flatRows = new List<BasicReportOutput>();
        // Headers are walked in the order the query returned them, and that order decides which
        // row comes first in each group below. Groups are keyed on the date part of OutboundDate,
        // so a grouped row's OutboundDate is midnight of that day.
        foreach (var h in outDetails)
        {
            // A header with no lines (or none of the material asked for) adds no rows and so never
            // appears in the report.
            foreach (var l in h.scl
                         .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), e => e.Material?.Number?.Contains(input.MaterialNumber) == true)
                         .WhereIF(!string.IsNullOrEmpty(input.MaterialName), e => e.Material?.Name?.Contains(input.MaterialName) == true))
            {
                var orderedQty = l.SrcBillKey == nameof(StkOutNotice) && l.SrcBillEntryId != null && countedNoticeEntries.Add((h.BillDate.Value.Date, l.SrcBillEntryId.Value))
                    ? orderedQtys.GetValueOrDefault(l.SrcBillEntryId.Value) : 0;
                // Box quantities are pieces divided by the standard packing quantity, unrounded; for
                // example 25 pieces at 12 per box gives about 2.0833 boxes. A packing quantity of
                // zero or less gives 0 boxes instead of a division error.
                flatRows.Add(new BasicReportOutput
                {
                    WarehouseId = h.WarehouseId,
                    WarehouseNumber = h.WarehouseNumber,
                    WarehouseName = h.WarehouseName,
                    OutboundDate = h.BillDate,
                    CustomerId = h.CustomerId,
                    CustomerNumber = h.CustomerNumber,
                    CustomerName = h.CustomerName,
                    MaterialId = l.MaterialId,
                    MaterialNumber = l.Material?.Number,
                    MaterialName = l.Material?.Name,
                    StandardPackingQuantity = l.Material?.StdPackingQty,
                    ProduceDate = l.ProduceDate,
                    OrderPieceQuantity = orderedQty,
                    OrderBoxQuantity = l.Material?.StdPackingQty > 0 ? orderedQty / l.Material.StdPackingQty : 0,
                    ActualPieceQuantity = l.Qty,
                    ActualBoxQuantity = l.Material?.StdPackingQty > 0 ? l.Qty / l.Material.StdPackingQty : 0,
                    SelectedDamagedQuantity = l.Damaged,
                    SampleQuantity = l.Sample,
                    SamplingQuantity = l.Sampling,
                    TasteQuantity = l.Taste
                });
            }
        }

        // 按维度聚合: 出库日期-区域-渠道-物料
        var result = flatRows
            .GroupBy(item => new
            {
                item.WarehouseId,
                OutboundDate = item.OutboundDate.Value.Date,
                item.MaterialId,
                item.CustomerId
            })
            .Select(g => new BasicReportOutput
            {
                // 维度字段
                WarehouseId = g.Key.WarehouseId,
                OutboundDate = g.Key.OutboundDate,
                MaterialId = g.Key.MaterialId,
                CustomerId = g.Key.CustomerId,

                // 其他可从组内取首值的字段
                InboundDate = g.First().InboundDate,
                WarehouseNumber = g.First().WarehouseNumber,
                WarehouseName = g.First().WarehouseName,
                MaterialNumber = g.First().MaterialNumber,
                MaterialName = g.First().MaterialName,
                CustomerNumber = g.First().CustomerNumber,
                CustomerName = g.First().CustomerName,
                StandardPackingQuantity = g.First().StandardPackingQuantity,
                ProduceDate = g.First().ProduceDate,
                ServiceFeePrice = g.First().ServiceFeePrice,

                // 数量字段 → 求和
                ActualPieceQuantity = g.Sum(x => x.ActualPieceQuantity),
                ActualBoxQuantity = g.Sum(x => x.ActualBoxQuantity),
                OrderPieceQuantity = g.Sum(x => x.OrderPieceQuantity),
                OrderBoxQuantity = g.Sum(x => x.OrderBoxQuantity),
                ServiceFee = g.Sum(x => x.ServiceFee),
                SelectedDamagedQuantity = g.Sum(x => x.SelectedDamagedQuantity),
                InboundDamaged = g.Sum(x => x.InboundDamaged),
                SamplingQuantity = g.Sum(x => x.SamplingQuantity),
                SampleQuantity = g.Sum(x => x.SampleQuantity),
                TasteQuantity = g.Sum(x => x.TasteQuantity),

                // 比率类重新计算
                FulfillmentRate = Math.Round(g.Sum(x => x.OrderBoxQuantity ?? 0) == 0 ? 0 : g.Sum(x => x.ActualBoxQuantity ?? 0) / g.Sum(x => x.OrderBoxQuantity ?? 0) * 100, 2) + "%",
                LossRate = "",
            })
            .ToList();

        // 手动分页
        var total = result.Count;
        // Page is 1-based: page 3 with PageSize 20 skips 40 rows and takes up to 20. A page past
        // the end gives empty Items while Total still holds the full group count.
        var items = result
            .Skip((input.Page - 1) * input.PageSize)
            .Take(input.PageSize)
            .ToList();

        // The result is already fully in memory, so it is wrapped in a completed task.
        return await Task.FromResult(new SqlSugarPagedList<BasicReportOutput>
        {
            Items = items,
            Total = total,
            Page = input.Page,
            PageSize = input.PageSize
        });
    }


    #region 导出处理

    /// <summary>
    /// 基础报表查询分页数据并导出
    /// <br/>数据导出不会受到分页 pageSize 的限制
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(BasicReportInput input)
    {
        // Forces a single page of up to 50000 grouped rows, so the file holds every row only when
        // the result has no more than that. The caller's input object is changed in place.
        input.Page = 1;
        input.PageSize = 50000;
        var data = await PageAsync(input);

        var exporter = new ExcelExporter();
        // The exporter builds the sheet from the ExporterHeader attributes on BasicReportOutput,
        // so ignored id columns are left out and dates use their set format.
        var bytes = await exporter.ExportAsByteArray(data.Items.ToList());

        // The key is an interpolated string whose doubled braces leave a literal {0}, which the
        // localizer indexer fills with a 14-digit local timestamp taken from DateTimeOffset.Now.
        var localizer = L.Text;

        // 直接输出到响应流
        return new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = localizer[$"基础报表_{{0}}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
        };
    }
    #endregion

}
