/*
 * Serves the 2D1 Bin report as paged, filterable rows. Each row is a transfer entry of one fixed
 * bill type, joined to its transfer header, material, unit, warehouse and source out-notice, plus
 * the product material and product unit found through that notice. PageAsync builds the query, and
 * ExportByQuery reuses it by forcing a single large page and turning the rows into an Excel file.
 * GetReportData and GetReportDataColAlias serve the report interface: the first runs the same join
 * chain filtered only by entry ids, and the second supplies column captions.
 */
using System.Collections;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using SqlSugar;
using Lanvirex.Core.Entity;
using Magicodes.ExporterAndImporter.Excel;

namespace Lanvirex.Application;

/// <summary>
/// 2D1自制品产品料位报表服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Order = 100, Name = "Proj2D1MaterialLocationReport")]
public class Proj2D1MaterialLocationReportService : IDynamicApiController, ITransient, IReportData
{
    //仓库服务
    public SqlSugarRepository<StkTransfer> Rep { get; }
    /// <summary>
    /// 服务提供器
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }

    public Proj2D1MaterialLocationReportService(IServiceProvider serviceProvider,
        SqlSugarRepository<StkTransfer> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    /// <summary>
    /// 分页查询2D1自制品产品料位报表
    /// </summary>
    /// <returns></returns>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<Proj2D1MaterialLocationReportOutput>> PageAsync(Proj2D1MaterialLocationReportInput input)
    {
        var db = Rep.Context;
        // Inner joins drop transfers that have no entry or no matching out-notice, while left
        // joins keep rows whose material, unit or warehouse is missing and leave those fields
        // null. Each text filter is a substring match that applies only when its input is
        // non-empty.
        var master = Rep.AsQueryable()
               .InnerJoin<StkTransferEntry>((t1, t2) => t1.Id == t2.Id)
               .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
               .LeftJoin<BdUnit>((t1, t2, t3, t4) => t3.UnitId == t4.Id)
               .InnerJoin<StkOutNotice>((t1, t2, t3, t4, t5) => t2.SrcBillId == t5.Id)
               .LeftJoin<BdMaterial>((t1, t2, t3, t4, t5, t6) => t5.ProductMaterialId == t6.Id)
               .LeftJoin<BdUnit>((t1, t2, t3, t4, t5, t6, t7) => t6.UnitId == t7.Id)
               .LeftJoin<BdWarehouse>((t1, t2, t3, t4, t5, t6, t7, t8) => t1.WarehouseId == t8.Id)
               .Where((t1, t2, t3, t4, t5, t6, t7, t8) => t1.BillType == "SCYLQDDBD")
               .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t8.Number.Contains(input.WarehouseNumber))
               .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.BillNo.Contains(input.BillNo))
               .WhereIF(!string.IsNullOrEmpty(input.WorkBillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t5.WorkBillNo.Contains(input.WorkBillNo))
               .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t3.Number.Contains(input.MaterialNumber))
               .WhereIF(!string.IsNullOrEmpty(input.ProductMaterialNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t6.Number.Contains(input.ProductMaterialNumber));
        // The work-group filter applies only when the list is non-null and non-empty, and then
        // matches any of the listed groups exactly.
        List<string> workGroupList = input.WorkGroup;
        // Wrapping the joined query in db.Queryable makes it a subquery, so Distinct, ordering and
        // paging work on the projected report rows rather than the raw joined tables. Both date
        // bounds are inclusive, and each is optional, so giving only DateBegin leaves the range
        // open-ended.
        return await db.Queryable<Proj2D1MaterialLocationReportOutput>(master.WhereIF(workGroupList != null && workGroupList.Count > 0, (t1, t2, t3, t4, t5, t6, t7, t8) => workGroupList.Contains(t5.WorkGroup))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t2.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.Bin2D1), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Bin2D1.Contains(input.Bin2D1))
            .WhereIF(input.DateBegin.HasValue, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Date >= input.DateBegin)
            .WhereIF(input.DateEnd.HasValue, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Date <= input.DateEnd)
            .Select((t1, t2, t3, t4, t5, t6, t7, t8) => new Proj2D1MaterialLocationReportOutput
            {
                Id = t1.Id,
                EntryId = t2.EntryId,
                WarehouseId = t8.Id,
                WarehouseNumber = t8.Number,
                Bill = t1.BillNo,
                Bin2D1 = t1.Bin2D1,
                WorkBillNo = t5.WorkBillNo,
                WorkGroup = t5.WorkGroup,
                ProductMaterialId = t6.Id,
                ProductMaterialNumber = t6.Number,
                MaterialId = t3.Id,
                MaterialNumber = t3.Number,
                Qty = t2.Qty,
                BatchNo = t2.BatchNo,
                UnitId = t7.Id,
                UnitNumber = t7.Number,
                Date = t1.Date,
                CreateTime = t1.CreateTime,
                CreateUserName = t1.CreateUserName
            }))
            .Distinct().OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 根据查询条件导出2D1自制品产品料位报表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(Proj2D1MaterialLocationReportInput input)
    {
        // The caller's paging is overwritten so the export reads one page of up to 50000 rows; any
        // rows past that are not exported.
        input.Page = 1;
        input.PageSize = 50000; // 最大查询数量
        var itWarehouse = await PageAsync(input);
        ExcelExporter exporter = new ExcelExporter();
        var res = await exporter.ExportAsByteArray(itWarehouse.Items.ToList());
        // The file name carries the local time stamp in yyyyMMddHHmmss format, so exports made in
        // different seconds get different names.
        var filename = L.Text["工单在2D1Bin_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
        return await Task.FromResult(new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") { FileDownloadName = filename });
    }

    /// <inheritdoc cref="IReportData.GetReportData"/>
    public List<dynamic> GetReportData(StringIdsInput input)
    {
        // Every id must parse as a long, or long.Parse throws. An empty list skips the id filter,
        // so all entries of this bill type are returned.
        List<long> ids = input.Ids.Select(long.Parse).ToList();
        // Same join chain and bill-type filter as PageAsync, without the user filters, matching on
        // entry id instead. The rows are projected to the report output type and returned as
        // dynamic.
        return Rep.AsQueryable()
               .InnerJoin<StkTransferEntry>((t1, t2) => t1.Id == t2.Id)
               .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
               .LeftJoin<BdUnit>((t1, t2, t3, t4) => t3.UnitId == t4.Id)
               .InnerJoin<StkOutNotice>((t1, t2, t3, t4, t5) => t2.SrcBillId == t5.Id)
               .LeftJoin<BdMaterial>((t1, t2, t3, t4, t5, t6) => t5.ProductMaterialId == t6.Id)
               .LeftJoin<BdUnit>((t1, t2, t3, t4, t5, t6, t7) => t6.UnitId == t7.Id)
               .LeftJoin<BdWarehouse>((t1, t2, t3, t4, t5, t6, t7, t8) => t1.WarehouseId == t8.Id)
               .Where((t1, t2, t3, t4, t5, t6, t7, t8) => t1.BillType == "SCYLQDDBD")
               .WhereIF(ids.Count > 0, (t1, t2, t3, t4, t5, t6, t7, t8) => ids.Contains(t2.EntryId))
               .Select<dynamic>((t1, t2, t3, t4, t5, t6, t7, t8) => new Proj2D1MaterialLocationReportOutput
               {
                   Id = t1.Id,
                   EntryId = t2.EntryId,
                   WarehouseId = t8.Id,
                   WarehouseNumber = t8.Number,
                   Bill = t1.BillNo,
                   WorkBillNo = t5.WorkBillNo,
                   ProductMaterialId = t6.Id,
                   ProductMaterialNumber = t6.Number,
                   MaterialId = t3.Id,
                   MaterialNumber = t3.Number,
                   Qty = t2.Qty,
                   BatchNo = t2.BatchNo,
                   UnitId = t7.Id,
                   UnitNumber = t7.Number,
                   Date = t1.Date,
                   CreateUserName = t1.CreateUserName,
                   Bin2D1 = t1.Bin2D1,
               }).Distinct().ToList();
    }

    /// <inheritdoc cref="IReportData.GetReportDataColAlias"/>
    public IDictionary<string, object> GetReportDataColAlias()
    {
        // Keys must equal property names of the projected rows so the report can map each column
        // to its caption.
        return new Dictionary<string, object>
        {
            ["Id"] = "调拨单Id",
            ["EntryId"] = "调拨单明细Id",
            ["Bill"] = "调拨单号",
            ["Bin2D1"] = "2D1Bin",
            ["WorkBillNo"] = "工单号",
            ["WarehouseId"] = "仓库Id",
            ["WarehouseNumber"] = "仓库编码",
            ["ProductMaterialId"] = "成品物料Id",
            ["ProductMaterialNumber"] = "成品物料编码",
            ["Qty"] = "数量",
            ["BatchNo"] = "批号",
            ["UnitId"] = "单位Id",
            ["UnitNumber"] = "单位编码",
            ["Date"] = "单据日期",
            ["CreateUserName"] = "创建人",
        };
    }
}
