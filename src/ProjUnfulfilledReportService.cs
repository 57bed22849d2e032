/*
 * Serves the unfulfilled report built on out-of-stock notices. The export endpoint fetches rows
 * through the inherited PageAsync, turns them into an xlsx byte array with the Magicodes exporter,
 * and returns them as a timestamp-named download. As an IReportData, it also supplies a
 * property-to-label map that is built once and kept in IMemoryCache. The cache is resolved from
 * the stored service provider at call time.
 */
using Admin.NET.Core;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    [ApiDescriptionSettings("默认业务分组", Name = "ProjUnfulfilledReport", Order = 100)]
    public class ProjUnfulfilledReportService : LanvirexBaseService<StkOutNotice, ProjUnfulfilledReportInput, ProjUnfulfilledReportOutput>, IReportData
    {
        /// <summary>
        /// Used only to resolve IMemoryCache when the column aliases are requested, rather than
        /// injecting the cache directly.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        protected SysCodeRuleService SysCodeRuleService { get; }

        /// <summary>
        /// The repository goes only to the base class; this class keeps just the provider and the
        /// code-rule service.
        /// </summary>
        public ProjUnfulfilledReportService(
            IServiceProvider serviceProvider,
            SqlSugarRepository<StkOutNotice> rep,
            SysCodeRuleService sysCodeRuleService
          )
          : base(serviceProvider, rep)
        {
            this.SysCodeRuleService = sysCodeRuleService;
            this._serviceProvider = serviceProvider;
        }
        
        [HttpPost("exportByQuery")]
        public async Task<FileContentResult> ExportByQuery(ProjUnfulfilledReportInput input)
        {
            // Overwrites whatever paging the caller sent, so the export always reads page 1. With
            // 60000 matching rows, only the first 50000 reach the file.
            input.Page = 1;
            input.PageSize = 50000;
            var rows = await this.PageAsync(input);

            // ToList materialises the page's items. Headers and hidden columns come from the
            // ExporterHeader attributes on the output type.
            var bytes = await new ExcelExporter().ExportAsByteArray(rows.Items.ToList());

            // The {0} placeholder in the localised name gets a 14-digit stamp of the server's
            // local time, from year to second.
            var fileName = L.Text["欠发报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];

            // The result is already built, so Task.FromResult only wraps it. The content type is
            // the standard one for xlsx workbooks.
            return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = fileName
            });
        }
        
        public IDictionary<string, object> GetReportDataColAlias()
        {
            // The key includes the runtime type name, so each service type gets its own entry. The
            // factory runs only when no entry exists yet.
            return _serviceProvider.GetService<IMemoryCache>().GetOrCreate(this.GetType().Name + "_GetReportDataColAlias", cacheEntry =>
            {
                // With NeverRemove and no expiration set, the map stays cached for the life of the
                // cache and is not evicted under memory pressure.
                cacheEntry.Priority = CacheItemPriority.NeverRemove;
                // Keys are the output property names and values are display labels. These labels
                // are kept separately from the ExporterHeader names, so editing one does not
                // change the other.
                return new Dictionary<string, object>(){
                    
                                                        {"Id", "出库通知单Id"},
                                                        {"BillNo", "KC7配料单号"},
                                                        {"WorkBillNo", "KC8工单"},
                                                        {"BillType", "单据类型"},
                                                        {"MaterialId", "物料Id"},
                                                        {"MaterialName", "物料名称"},
                                                        {"MaterialNumber", "物料编码"},
                                                        {"Qty", "需求数"},
                                                        {"DiffQty", "建发数"},
                                                        {"OutQty", "实发数"},
                                                        {"WorkGroup", "组别"},
                                                        {"BatchNo", "批次"},
                                                        {"TaskUpdateUserName", "发料人"},
                                                        {"WhArea1D1", "KC8 1D1"},
                                                        {"BinLotQTY", "KC8Bin# Lot#QTY"},
                                                        {"Date", "确认配料日期"},
                                                        {"TaskBillNo", "发料单"},
                                                        {"CreateTime", "fapprovedate"},
                                                        {"ShortageQty", "缺料数"}
                                                    };
            });
        }
        
        ///<summary>
        /// 物料库位批次数量
        /// </summary>
        public class BinLotQTY
        {
            /// <summary>
            /// Material the quantity text belongs to.
            /// </summary>
            public long materialId { get; set; }
            
            /// <summary>
            /// Warehouse area the quantity text belongs to.
            /// </summary>
            public long whAreaId { get; set; }
            
            /// <summary>
            /// Bin, lot and quantity information for that material and area, held as a single
            /// string.
            /// </summary>
            public string binLotQTY { get; set; }
        }
    }
}
