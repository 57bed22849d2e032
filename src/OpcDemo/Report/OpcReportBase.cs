/*
 * Serves as the base for paged OPC report services. A subclass supplies PageAsync, and the base
 * reuses that one query for two things: an Excel download through ExportByQuery, and
 * report-template rows through GetReportData. GetReportDataColAlias turns OutT's properties into
 * column captions for those reports. GetTableName walks forward day by day to find an existing
 * date-split OpcData table. The service provider and change-event repository are set once in the
 * constructor and shared by all members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Lanvirex.Application;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Newtonsoft.Json;

namespace OpcDemo.Report
{
    /// <summary>
    /// Adds an optional creation-time range to the paging input; each PageAsync implementation
    /// decides how the bounds are applied.
    /// </summary>
    public class OpcBasePageInput : BasePageInput
    {
        /// <summary>
        /// 创建时间开始时间
        /// </summary>
        public DateTime? CreateTimeBegin { get; set; }
        /// <summary>
        /// 创建时间结束时间
        /// </summary>
        public DateTime? CreateTimeEnd { get; set; }
    }

    /// <summary>
    /// InputT must derive from BasePageInput so the base can overwrite Page and PageSize. OutT must
    /// be a class with a parameterless constructor.
    /// </summary>
    public abstract class OpcReportBase<InputT, OutT>
        : IDynamicApiController, IReportData, IOpcReportBase<InputT, OutT>, ITransient 
        where InputT : BasePageInput where OutT : class, new()
    {
        /// <summary>
        /// 分页查询
        /// </summary>
        [HttpPost("page")]
        public abstract Task<SqlSugarPagedList<OutT>> PageAsync(InputT input);

        #region IReportData
        /// <summary>
        /// 服务提供器
        /// </summary>
        protected IServiceProvider ServiceProvider { get; set; }
        /// <summary>
        /// 点位变动事件仓储
        /// </summary>
        protected SqlSugarRepository<OpcChangeEvent> Rep { get; set; }

        protected OpcReportBase(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
        {
            ServiceProvider = serviceProvider;
            Rep = rep;
        }
        #endregion

        /// <summary>
        /// 执行查询获取导出结果文件
        /// </summary>
        /// <returns></returns>
        [HttpPost("exportByQuery")]
        public virtual async Task<FileContentResult> ExportByQuery(InputT input)
        {
            // Forces a single first page of up to 50000 rows, so the export ignores the caller's
            // paging; rows beyond 50000 are not exported.
            input.Page = 1;
            input.PageSize = 50000;

            SqlSugarPagedList<OutT> outputs = await this.PageAsync(input);

            var exporter = new ExcelExporter();
            // The exporter builds columns from OutT's properties and uses their ExporterHeader
            // display names as headers.
            var result = await exporter.ExportAsByteArray<OutT>(outputs.Items.ToList());

            // The download name is localized through L.Text with the current time, formatted
            // yyyyMMddHHmmss, filled into the placeholder.
            return new FileContentResult(result, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") { FileDownloadName = L.Text["出库报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")] };
        }

        #region IOpcReportBase
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="reportTemplate"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public List<object> GetReportData(SysReportTemplate reportTemplate, StringIdsInput input)
        {
            // The id list is rejoined with commas and parsed as a JSON InputT, so a JSON object
            // split at its commas into Ids is restored before parsing.
            var oInput = JsonConvert.DeserializeObject<InputT>(string.Join(",", input.Ids));
            oInput.Page = 1;
            oInput.PageSize = 50000;

            // Blocks on the async query to satisfy the synchronous interface, boxing each row as
            // object.
            return PageAsync(oInput).Result.Items.ToList<object>();
        }

        /// <summary>
        /// 获取报表字段列表
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, object> GetReportDataColAlias()
        {
            // Keys are OutT property names and values are their captions. For
            // OpcAlarmReportOutput, Name maps to "报警名称".
            var keyValues = new Dictionary<string, object>();

            var allPropertyInfos = typeof(OutT).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var pi in allPropertyInfos)
            {
                var name = pi.Name;
                // Falls back to the property name when no ExporterHeader attribute is present.
                var desc = pi.GetCustomAttribute<ExporterHeaderAttribute>()?.DisplayName ?? pi.Name;
                keyValues.Add(name, desc);
            }
            return keyValues;
        }

        /// <summary>
        /// 获取指定时间的数据库
        /// 使用递归向后逐天查找，超过截止时间（默认当天）为止
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="maxDateTime"></param>
        /// <returns></returns>
        public string GetTableName(DateTime dateTime, DateTime? maxDateTime = null)
        {
            var name = Rep.Context.SplitHelper<OpcData>().GetTableName(dateTime);
            // The existence check comes before the cutoff test, so an existing table is returned
            // even for a date past the cutoff.
            if (Rep.Context.DbMaintenance.IsAnyTable(name, true))
            {
                return name;
            }

            // The cutoff defaults to today at midnight on the first call only; each recursive call
            // passes it on unchanged.
            maxDateTime ??= DateTime.Now.Date;
            // Suppose the start is three days ago and no table exists. Each day is tried in turn.
            // When the date reaches today at 00:00 it is not yet past the cutoff, so the next day
            // is tried. That next date is past the cutoff, so "" is returned, meaning no table was
            // found.
            if (dateTime > maxDateTime)
            {
                return "";
            }

            return GetTableName(dateTime.AddDays(1), maxDateTime);
        }
        #endregion
    }
}
