/*
 * Serves a material shortage report over stock task documents. ExportByQuery pulls one large page
 * through PageAsync and returns it as an Excel workbook. GetReportDataColAlias supplies captions
 * keyed by the field names that GetReportData emits. GetReportData builds rows for chosen entry
 * ids by joining task headers, entries, materials and units. Each instance is transient, so only
 * the memory-cache entry for the captions outlives a request.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    /// <summary>
    /// 报表服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjInventoryShortageReport", Order = 100)]
    public partial class ProjInventoryShortageReportService : IDynamicApiController, IReportData, ITransient
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public SqlSugarRepository<StkTask> Rep { get; }

        protected IServiceProvider ServiceProvider { get; }
        public ProjInventoryShortageReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkTask> rep)
        {
            ServiceProvider = serviceProvider;
            // Resolved from the container instead of being a constructor parameter; GetService
            // returns null when no registration exists.
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            Rep = rep;
        }

        /// <summary>
        /// 查询导出
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("exportByQuery")]
        public async Task<FileContentResult> ExportByQuery(ProjInventoryShortageReportInput input)
        {
            // Forces a single first page so the export covers the whole result set, up to the size
            // set next.
            input.Page = 1;
            // Rows beyond 50000 are left out of the workbook.
            input.PageSize = 50000;

            var data = await PageAsync(input);
            // Magicodes builds the sheet from the output type's properties, so column headers
            // follow that type's attributes.
            var bytes = await new ExcelExporter().ExportAsByteArray(data.Items.ToList());
            // The timestamp, e.g. 20240101093000, keeps repeated downloads from sharing a name;
            // the pattern is looked up as a localizable text.
            var fileName = L.Text["缺料报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
            return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = fileName
            });
        }

        public IDictionary<string, object> GetReportDataColAlias()
        {
            // The key combines the runtime type name with a fixed suffix, so each report service
            // class gets its own cache slot.
            return ServiceProvider.GetService<IMemoryCache>().GetOrCreate(this.GetType().Name + "_GetReportDataColAlias", cacheEntry => {
                // With NeverRemove priority, the entry is not evicted under memory pressure, so
                // the dictionary is normally built once per process.
                cacheEntry.Priority = CacheItemPriority.NeverRemove;
                return new Dictionary<string, object> { 
                { "Id ", "报表Id" }, 
                { "Bill", "单据编号" }, 
                { "MaterialId", "物料Id" }, 
                { "MaterialNumber", "物料编码" }, 
                { "MaterialName", "物料名称" }, 
                { "Qty", "数量" }, 
                { "BatchNo", "批号" }, 
                { "UnitId", "单位Id" }, 
                { "UnitNumber", "单位编码" }, 
                { "BillType", "单据类型" }, 
                { "InventoryQty", "库存数量" }, 
                { "WorkGroup", "班组" } };
            });
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public List<object> GetReportData(StringIdsInput input)
        {
            // Ids arrive as strings; long.Parse throws on any non-numeric or out-of-range value
            // before the query runs.
            var ids = input.Ids.Select(long.Parse).ToList();
            // The filter matches entry ids, not header ids. The inner joins drop entries with no
            // header or material, while the left join keeps rows with no unit, leaving the unit
            // fields empty. An empty id list yields no rows. InventoryQty is fixed at zero, and
            // the second projection runs in memory after ToList.
            var query = Rep.AsQueryable()   // 单据头
                .InnerJoin<StkTaskEntry>((t1,t2) => t1.Id == t2.Id) //单据体
                .InnerJoin<BdMaterial>((t1,t2, t3) => t2.MaterialId == t3.Id) // 物料
                .LeftJoin<BdUnit>((t1, t2, t3, t4) => t3.UnitId == t4.Id) // 单位
                .Where((t1, t2, t3, t4) => ids.Contains(t2.EntryId));
            // 投影输出
            return query.Select((t1, t2, t3, t4) => new ProjInventoryShortageReportOutput
            {
                Id = t1.Id,
                Bill = t1.SrcBillNo,
                MaterialId = t3.Id,
                MaterialNumber = t3.Number,
                MaterialName = t3.Name,
                Qty = t2.Qty,
                BillType = t1.SrcBillType,
                BatchNo = t2.BatchNo,
                UnitId = t4.Id,
                UnitNumber = t4.Number,
                InventoryQty = 0,
                WorkGroup = t1.WorkGroup,
            }).ToList().Select(p => new
            {
                p.Id,
                p.Bill,
                p.MaterialId,
                p.MaterialNumber,
                p.MaterialName,
                p.Qty,
                p.BillType,
                p.BatchNo,
                p.UnitId,
                p.UnitName,
                p.UnitNumber,
                p.WorkGroup,
                p.InventoryQty,
            }).ToList<object>();
        }
    }

    #region 输入输出参考

    /// <summary>
    /// Paging input carrying free-text filters for bill number, material, customer and label
    /// template.
    /// </summary>
    public class ProjLabelComplianceCenterInput : BasePageInput
    {
        /// <summary>
        /// 领料单号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 物料
        /// </summary>
        public string Material { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// 标签模板
        /// </summary>
        public string ReportTemplate { get; set; }
    }

    /// <summary>
    /// Pairs a label template id with a log id.
    /// </summary>
    public class ProjLabelComplianceCenterOutput
    {
        /// <summary>
        /// 标签模板
        /// </summary>
        public long ReportTemplate { get; set; }

        /// <summary>
        /// 日志Id
        /// </summary>
        public long LogId { get; set; }
    }

    #endregion
}
