/*
 * Backs a PDA lookup over SysReportTemplate rows for the 85 barcode print. QueryBasicData returns
 * all templates whose FuncKey equals one fixed key, and GetBasicData returns the template whose Id
 * is given as text in filter.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Data;
using Lanvirex.Core;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Local
{
    /// <summary>
    /// 85标签打印模板
    /// </summary>
    public class PdaLocal85ReportTemplateModel: PdaLocalBasicLookupModel<SysReportTemplate>
    {
        public override string LookupKey { get; } = "Local85ReportTemplate";

        /// <summary>
        /// 构造函数传参不能修改
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="rep"></param>
        public PdaLocal85ReportTemplateModel(IServiceProvider serviceProvider, SqlSugarRepository<SysReportTemplate> rep) : base(serviceProvider, rep)
        {
            
        }
        
        /// <summary>
        /// 根据过滤条件查询对应的基础数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="filter"></param>
        public override DataTable QueryBasicData(long tranId, string filter)
        {
            // tranId and filter play no part here, so the fixed FuncKey alone selects the rows.
            // They are loaded with ToList and then converted.
            return Rep.AsQueryable().Where(r=>r.FuncKey== "K3WiseBill85Service~barcode").ToList().ToDataTable();
        }

        /// <summary>
        /// 根据对应的返回id对应的基础数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="filter"></param>
        public override DataTable GetBasicData(long tranId, string filter)
        {
            // long.Parse throws on an empty, non-numeric or too-large filter, so filter must hold
            // a plain numeric Id. An Id with no row gives an empty list before conversion.
            var id = long.Parse(filter);
            return Rep.AsQueryable().Where(r => r.Id == id).ToList().ToDataTable();
        }
    }
}
