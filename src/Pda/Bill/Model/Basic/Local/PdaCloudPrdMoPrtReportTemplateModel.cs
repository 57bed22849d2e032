/*
 * Backs a PDA lookup over SysReportTemplate rows for the cloud production-order barcode print.
 * QueryBasicData lists every template whose FuncKey equals one fixed key, and GetBasicData then
 * fetches the chosen template by the Id carried as text in filter.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Data;
using System.Linq.Expressions;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Local
{
    /// <summary>
    /// 生产订单打印标签模板
    /// </summary>
    public class PdaCloudPrdMoPrtReportTemplateModel: PdaLocalBasicLookupModel<SysReportTemplate>
    {
        public override string LookupKey { get; } = "CloudPrdMoPrtReportTemplate";

        /// <summary>
        /// 构造函数传参不能修改
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="rep"></param>
        public PdaCloudPrdMoPrtReportTemplateModel(IServiceProvider serviceProvider, SqlSugarRepository<SysReportTemplate> rep) : base(serviceProvider, rep)
        {
            
        }
        
        /// <summary>
        /// 根据过滤条件查询对应的基础数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="filter"></param>
        public override DataTable QueryBasicData(long tranId, string filter)
        {
            // Neither tranId nor filter is used here. Every matching row is loaded by ToList
            // before ToDataTable converts the list.
            return Rep.AsQueryable().Where(r=>r.FuncKey== "K3CloudPrdMoRptService~barcode").ToList().ToDataTable();
        }

        /// <summary>
        /// 根据对应的返回id对应的基础数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="filter"></param>
        public override DataTable GetBasicData(long tranId, string filter)
        {
            // filter must be the template Id as plain digits, since long.Parse throws on empty,
            // non-numeric or out-of-range text. An unknown Id leaves the list empty before
            // conversion.
            var id = long.Parse(filter);
            return Rep.AsQueryable().Where(r => r.Id == id).ToList().ToDataTable();
        }
    }
}
