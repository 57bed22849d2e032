/*
 * Serves a paged report of alcohol concentration rows, with optional exact filters on temperature
 * and concentration. The input adds these two filters to the paging fields. The output reuses the
 * row entity's shape. The service switches the repository to the row table, applies the filters
 * and pages the result in one query.
 */
using Admin.NET.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using System.ComponentModel.DataAnnotations;
using OpcDemo.Report;


namespace Lanvirex.Application
{
    /// <summary>
    /// OpcAlcoholConcentrationReport输入参数
    /// </summary> 
    public class OpcAlcoholConcentrationReportInput : OpcBasePageInput
    {
        /// <summary>
        /// Optional exact-match filter; when null, rows of every temperature are kept.
        /// </summary>
        public int? Temperature { get; set; }
        
        /// <summary>
        /// Optional exact-match filter; when null, rows of every concentration are kept.
        /// </summary>
        public int? Concentration { get; set; }
        
    }

    /// <summary>
    /// OpcAlcoholConcentrationReport输出参数
    /// </summary>
    public class OpcAlcoholConcentrationReportOutput : BdAlcoholConcentration
    {
        
    }

    /// <summary>
    /// OpcAlcoholConcentrationReport服务
    /// </summary>
    [ApiDescriptionSettings("OPCUA报表", Name = "OpcAlcoholConcentrationReport", Order = 100)]
    public class OpcAlcoholConcentrationReportService : OpcReportBase<OpcAlcoholConcentrationReportInput, OpcAlcoholConcentrationReportOutput>
    {
        public OpcAlcoholConcentrationReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
        {
        }

        /// <summary>
        /// Each filter applies only when its value is set, so an input with both filters null
        /// returns all rows, cut to Page and PageSize.
        /// </summary>
        public override async Task<SqlSugarPagedList<OpcAlcoholConcentrationReportOutput>> PageAsync(OpcAlcoholConcentrationReportInput input)
        {
            // The projection maps row columns onto the output by matching member names, so row
            // fields are copied into the returned items.
            return await Rep.Change<BdAlcoholConcentration>().AsQueryable()
                            .WhereIF(input.Temperature.HasValue,r=>r.Temperature == input.Temperature)
                            .WhereIF(input.Concentration.HasValue,r=>r.Concentration == input.Concentration)
                            .Select<OpcAlcoholConcentrationReportOutput>()
                            .ToPagedListAsync(input.Page, input.PageSize);
        }
    }
}
