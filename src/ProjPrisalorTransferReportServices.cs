/*
 * Serves transfer report data two ways: an Excel download built from the paged query, and a
 * column-alias plus row-data pair that the report interface consumes. The alias dictionary lives
 * in the shared memory cache under a key tied to this type. The row query starts from the transfer
 * header, joins its lines, material, batch file, supplier and warehouse area, and filters by line
 * EntryId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Magicodes.ExporterAndImporter.Excel;
using Furion.Localization;
using System.Linq.Expressions;
using Furion.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;
using Lanvirex.Core.Entity;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application;

/// <summary>
/// Exd调拨单报表输入参数
/// </summary>
public class PrisalorTransfereDto
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }
    
    /// <summary>
    /// 单据编号
    /// </summary>
    public string SrcBillNo { get; set; }

    /// <summary>
    /// 单据类型
    /// </summary>
    public string SrcBillType { get; set; }
    
    /// <summary>
    /// 工作组
    /// </summary>
    public string WorkGroup { get; set; }
    
    /// <summary>
    /// 业务日期
    /// </summary>
    public DateTime Date { get; set; }
    
    /// <summary>
    /// 物料编码
    /// </summary>
    public long MaterialId { get; set; }
    
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    
    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }
    
    /// <summary>
    /// 单位
    /// </summary>
    public string UnitNumber { get; set; }
}

[ApiDescriptionSettings("默认业务分组", Order = 100, Name = "ProjPrisalorTransferReport")]
public partial class ProjPrisalorTransferReportService : IDynamicApiController, IReportData, ITransient, IPrivateDependency
{
    /// <summary>
    /// Used to resolve the memory cache for the alias dictionary.
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }
    
    /// <summary>
    /// Its queryable supplies t1, the transfer header, at the start of the join chain.
    /// </summary>
    public SqlSugarRepository<StkTransfer> Rep { get; }
    
    
    public ProjPrisalorTransferReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkTransfer> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    /// <summary>
    /// Forcing page 1 and a page size of 50000 overrides the caller's paging, so the file holds at
    /// most the first 50000 rows and any beyond that are dropped without notice.
    /// </summary>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProjPrisalorTransferReportInput input)
    {
        input.Page = 1;
        input.PageSize = 50000;
        var data = await PageAsync(input);
        var bytes = await new ExcelExporter().ExportAsByteArray(data.Items.ToList());
        // The timestamp fills the localized name template, so each download gets a fourteen-digit
        // yyyyMMddHHmmss suffix.
        var hz = L.Text["Exd调拨报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
        
        // Task.FromResult just wraps the finished result; the content type is the standard xlsx
        // MIME type.
        return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = hz
        });
    }

    public IDictionary<string, object> GetReportDataColAlias()
    {
        // The factory runs only on a cache miss, so later calls return the same dictionary
        // instance. Keys match output property names and values are display captions.
        return App.GetService<IMemoryCache>(ServiceProvider).GetOrCreate(GetType().Name + "_GetReportDataColAlias", (cacheEntry) =>
        {
            // NeverRemove keeps the entry from being evicted under memory pressure.
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            return new Dictionary<string, object>()
            {
                {"OrderNo", "单据编号"},
                {"MaterialNumber", "物料编码"},
                {"MaterialName", "物料名称"},
                {"Qty", "数量"},
                {"BatchNo", "批号"},
                {"SupplierNumber", "供应商编码"},
                {"SupplierName", "供应商名称"},
                {"WhAreaName", "库区"}    
            };
        });
    }

    public List<dynamic> GetReportData(StringIdsInput input)
    {
        // long.Parse throws on any id that is not a whole number; duplicate ids add no rows
        // because they only feed the filter.
        var ids = input.Ids.Select(long.Parse).ToList();
        // Inner joins drop lines whose material is not found. Left joins keep lines with no batch
        // file, supplier or area and leave those columns null. A line matching two batch-file rows
        // appears twice. The ids are matched against line EntryId, not header Id.
        var query = Rep
            .AsQueryable()
            .InnerJoin<StkTransferEntry>((t1, t2) => t1.Id == t2.Id)
            .InnerJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .LeftJoin<BdBatchFile>((t1, t2, t3, t4) => t2.MaterialId == t4.MaterialId && t2.BatchNo == t4.BatchNo)
            .LeftJoin<BdSupplier>((t1, t2, t3, t4, t5) => t4.SupplierId == t5.Id)
            .LeftJoin<BdWhArea>((t1, t2, t3, t4, t5, t6) => t2.DestWhAreaId == t6.Id)
            .Where((t1, t2, t3, t4, t5, t6)=> ids.Contains(t2.EntryId))
            .Select<ProjPrisalorTransferReportOutput>((t1, t2, t3, t4, t5, t6) => new ProjPrisalorTransferReportOutput()
            {
                Id = t1.Id,
                OrderNo = t1.BillNo,
                MaterialId = t3.Id,
                MaterialNumber = t3.Number,
                MaterialName = t3.Name,
                Qty = t2.Qty,
                BatchNo = t2.BatchNo,
                SupplierNumber = t5.Number,
                SupplierName = t5.Name,
                WhAreaName = t6.Name
            });
        // The rows become anonymous objects for the print template with the columns of the alias
        // list: the supplier is that of the line's batch, the area the line's destination area.
        return query.ToList().Select<ProjPrisalorTransferReportOutput, dynamic>(p => new
        {
            p.Id, 
            p.OrderNo,
            p.MaterialId, 
            p.MaterialNumber,
            p.MaterialName, 
            p.Qty,
            p.BatchNo,
            p.SupplierNumber,
            p.SupplierName,
            p.WhAreaName,
        }).ToList(); 
    }
}
