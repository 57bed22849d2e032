/*
 * Exports the supplier inventory report as an Excel download from a POST endpoint. Export widens
 * paging on the incoming query, fetches rows through PageAsync, turns the items into workbook
 * bytes with the Magicodes ExcelExporter and returns them as an xlsx file.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    [ApiDescriptionSettings("默认业务分组", Name = "Proj1D1InventorySupplierReport", Order = 100)]
    public partial class Proj1D1InventorySupplierReportService : IDynamicApiController, ITransient
    {
        public SqlSugarRepository<BdBarcode> Rep { get; }
        protected IServiceProvider ServiceProvider { get; }

        public Proj1D1InventorySupplierReportService(IServiceProvider serviceProvider,
            SqlSugarRepository<BdBarcode> rep)
        {
            ServiceProvider = serviceProvider;
            Rep = rep;
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("exportByQuery")]
        public async Task<FileContentResult> Export([FromBody] Proj1D1InventorySupplierReportInput input)
        {
            // 重新设置分页参数，导出全部数据
            input.Page = 1;
            // Only the first page is read, so at most 50000 rows reach the file and any beyond
            // that are dropped.
            input.PageSize = 50000;
            // The caller's input object is changed in place, so its original Page and PageSize are
            // lost.
            var list = await PageAsync(input);
            var exporter = new ExcelExporter();
            var res = await exporter.ExportAsByteArray(list.Items.ToList());
            // The download name is localized and ends in a 14-digit local timestamp, so repeated
            // exports get distinct names down to the second.
            return await Task.FromResult(new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = L.Text["1D1库存供应商报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
            });
        }
    }
}
