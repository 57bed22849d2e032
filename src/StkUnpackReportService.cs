/*
 * Serves a filtered, paged report of unpack entries, and an Excel export of that same report.
 * PageAsync joins each entry to its outbound notice, material, unit, container, warehouse,
 * operator and, through the notice, customer. It applies only the filters the input fills in and
 * projects each row into a flat output. The query is wrapped by the warehouse filter client before
 * sorting and paging. ExportByQuery reuses PageAsync with its paging overridden, so the export
 * matches the on-screen filters.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Data;
using System.Linq.Expressions;

namespace Lanvirex.Application;

/// <summary>
/// 拆包记录服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkUnpackReport", Order = 100)]
public class StkUnpackReportService : IDynamicApiController
{
    /// <summary>
    /// Passed to AddWarehouseFilter each time a page is queried.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Supplies both the query context and the starting queryable for every report query.
    /// </summary>
    private readonly SqlSugarRepository<StkUnpackEntry> _rep;

    public StkUnpackReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkUnpackEntry> rep)
    {
        _serviceProvider = serviceProvider;
        _rep = rep;
    }

    /// <summary>
    /// 分页查询拆包记录
    /// </summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<StkUnpackReportOutput>> PageAsync(StkUnpackReportInput input)
    {
        // Registers a warehouse filter on the repository context, keyed on each entry's
        // WarehouseId. The returned client wraps the finished query at the return below, so it
        // must exist before that call.
        var warehouseFilterClient = _rep.Context.AddWarehouseFilter<StkUnpackEntry>(_serviceProvider, u => u.WarehouseId);
        // Every join is a left join, so an entry still appears when a related row is missing, and
        // that row's columns come back null. The customer comes through the notice's CustomerId,
        // not the entry. Each WhereIF adds its predicate only when its input is non-blank or
        // non-null, and text filters match substrings. Either reset-time bound also requires
        // status REVERSED, so setting ResetTimeBegin drops every non-reversed entry whatever its
        // UpdateTime. In the projection, ResetTime is UpdateTime for reversed entries and default
        // otherwise.
        var query = _rep.AsQueryable()
            .LeftJoin<StkOutNotice>((t1, t2) => t1.StkOutNoticeId == t2.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3) => t1.MaterialId == t3.Id)
            .LeftJoin<BdUnit>((t1, t2, t3, t4) => t1.UnitId == t4.Id)
            .LeftJoin<BdContainer>((t1, t2, t3, t4, t5) => t1.ContainerId == t5.Id)
            .LeftJoin<BdWarehouse>((t1, t2, t3, t4, t5, t6) => t1.WarehouseId == t6.Id)
            .LeftJoin<BdCustomer>((t1, t2, t3, t4, t5, t6, t7) => t2.CustomerId == t7.Id)
            .LeftJoin<SysUser>((t1, t2, t3, t4, t5, t6, t7, t8) => t1.OperatorId == t8.Id)
            .WhereIF(!string.IsNullOrWhiteSpace(input.BillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.StkOutNoticeBillNo.Contains(input.BillNo))
            .WhereIF(!string.IsNullOrWhiteSpace(input.EsBillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t2.EsBillNo.Contains(input.EsBillNo))
            .WhereIF(input.BillDateBegin != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t2.Date >= input.BillDateBegin)
            .WhereIF(input.BillDateEnd != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t2.Date <= input.BillDateEnd)
            .WhereIF(input.UnpackDateBegin != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.UnpackDate >= input.UnpackDateBegin)
            .WhereIF(input.UnpackDateEnd != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.UnpackDate <= input.UnpackDateEnd)
            .WhereIF(input.ResetTimeBegin != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Status == StkUnpackStatus.REVERSED && t1.UpdateTime >= input.ResetTimeBegin)
            .WhereIF(input.ResetTimeEnd != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Status == StkUnpackStatus.REVERSED && t1.UpdateTime <= input.ResetTimeEnd)
            .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t3.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialName), (t1, t2, t3, t4, t5, t6, t7, t8) => t3.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrWhiteSpace(input.BarcodeNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.BarcodeNo.Contains(input.BarcodeNo))
            .WhereIF(!string.IsNullOrWhiteSpace(input.BatchNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrWhiteSpace(input.WarehouseNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t6.Number.Contains(input.WarehouseNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.WarehouseName), (t1, t2, t3, t4, t5, t6, t7, t8) => t6.Name.Contains(input.WarehouseName))
            .WhereIF(!string.IsNullOrWhiteSpace(input.ContainerNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t5.Number.Contains(input.ContainerNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.CustomerNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t7.Number.Contains(input.CustomerNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.CustomerName), (t1, t2, t3, t4, t5, t6, t7, t8) => t7.Name.Contains(input.CustomerName))
            .WhereIF(!string.IsNullOrWhiteSpace(input.OperatorName), (t1, t2, t3, t4, t5, t6, t7, t8) => t8.RealName.Contains(input.OperatorName))
            .WhereIF(input.Status.HasValue, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Status == (StkUnpackStatus)input.Status.Value)
            .Select((t1, t2, t3, t4, t5, t6, t7, t8) => new StkUnpackReportOutput
            {
                // 拆包记录主键
                Id = t1.Id,
                
                // 发货通知单主键
                StkOutNoticeId = t1.StkOutNoticeId,
                
                // 发货通知单单据编号
                BillNo = t1.StkOutNoticeBillNo,
                
                // ES 单据号
                EsBillNo = t2.EsBillNo,
                
                // 单据日期
                BillDate = t2.Date,
                
                // 物料主键
                MaterialId = t1.MaterialId,
                
                // 物料编码
                MaterialNumber = t3.Number,
                
                // 物料名称
                MaterialName = t3.Name,
                
                // 条码主键
                BarcodeId = t1.BarcodeId,
                
                // 条码号（包装条码）
                BarcodeNo = t1.BarcodeNo,
                
                // 通知数量
                NoticeQty = t1.NoticeQty,
                
                // 拆包数量
                UnpackQty = t1.UnpackQty,
                
                // 单位主键
                UnitId = t1.UnitId,
                
                // 单位编码
                UnitNumber = t4.Number,
                
                // 单位名称
                UnitName = t4.Name,
                
                // 批次号
                BatchNo = t1.BatchNo,
                
                // 容器主键
                ContainerId = t1.ContainerId,
                
                // 容器编码
                ContainerNumber = t5.Number,
                
                // 仓库主键
                WarehouseId = t1.WarehouseId,
                
                // 仓库编码
                WarehouseNumber = t6.Number,
                
                // 仓库名称
                WarehouseName = t6.Name,
                
                // 客户主键
                CustomerId = t2.CustomerId,
                
                // 客户编码
                CustomerNumber = t7.Number,
                
                // 客户名称
                CustomerName = t7.Name,
                
                // 状态
                Status = t1.Status,
                
                // 操作员主键
                OperatorId = t1.OperatorId,
                
                // 操作员姓名
                OperatorName = t8.RealName,
                
                // 拆包日期
                UnpackDate = t1.UnpackDate,
                
                // 重置时间
                ResetTime = t1.Status == StkUnpackStatus.REVERSED ? t1.UpdateTime : default,
                
                // 备注
                Memo = t1.Memo,
                
                // 创建时间
                CreateTime = t1.CreateTime
                
            });
        // Sorting follows the input, with "Id" passed as the default field. Paging uses input.Page
        // and input.PageSize, which is how ExportByQuery controls how many rows it gets.
        return await warehouseFilterClient.Queryable(query)
            .OrderBuilder(input, "", "Id", true)
            .ToPagedListAsync(input.Page, input.PageSize);
    }
    
    /// <summary>
    /// 按查询条件导出拆包记录
    /// </summary>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(StkUnpackReportInput input)
    {
        // Forcing page 1 and size 50000 turns the export into a single page under the same filters
        // and sort. If 60000 rows match, only the first 50000 in sort order are exported.
        input.Page = 1;
        input.PageSize = 50000;
        // The export goes through the same filtering, warehouse filter and projection as the paged
        // view.
        var pagedList = await PageAsync(input);
        var exporter = new Magicodes.ExporterAndImporter.Excel.ExcelExporter();
        // Each projected StkUnpackReportOutput row becomes a worksheet row, and the workbook is
        // returned as bytes rather than written to disk.
        var fileData = await exporter.ExportAsByteArray(pagedList.Items.ToList());
        // Returns the bytes with the xlsx content type. The download name fills the localized
        // template with the current time as yyyyMMddHHmmss, so a time of 14:05:09 ends the name
        // with 140509.xlsx.
        return new FileContentResult(fileData, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = L.Text["拆包记录_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
        };
    }
}
