/*
 * Serves paged, filtered queries over the ProjAheadOutLog records. ProjAheadOutLogReportInput
 * carries the paging fields plus optional filters. PageAsync turns each filled-in filter into a
 * condition, combines them with AND, and sorts the result by the input, with Id as the fallback.
 * It then returns one page of records. The constructor keeps the injected SysCodeRuleService for
 * use by derived code.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using NewLife;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// A filter left null or empty adds no condition, so an input with only paging fields returns every
/// record, one page at a time.
/// </summary>
public class ProjAheadOutLogReportInput : BasePageInput
{
    public string WorkBillNo { get; set; }

    public string NoticeBillNo { get; set; }

    public string OverWorkBillNo { get; set; }
    public string OverNoticeBillNo { get; set; }
    public string AheadTaskBillNo { get; set; }
    public string TransferBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    /// <summary>
    /// CreateTimeBegin and CreateTimeEnd are inclusive bounds, and either one can be used alone.
    /// </summary>
    public virtual DateTime? CreateTimeBegin { get; set; }
    public virtual DateTime? CreateTimeEnd { get; set; }

    public virtual string CreateUserName { get; set; }
}


[ApiDescriptionSettings(new[] { "默认业务分组" }, Name = "ProjAheadOutLog", Order = 100)]
public class ProjAheadOutLogReportService : LanvirexBaseService<ProjAheadOutLog, ProjAheadOutLogReportInput, ProjAheadOutLog>, IDynamicApiController, ITransient
{
    protected SysCodeRuleService SysCodeRuleService { get; }
    public ProjAheadOutLogReportService(IServiceProvider serviceProvider, SqlSugarRepository<ProjAheadOutLog> rep, SysCodeRuleService sysCodeRuleService) : base(serviceProvider, rep)
    {
        SysCodeRuleService = sysCodeRuleService;
    }

    public override async Task<SqlSugarPagedList<ProjAheadOutLog>> PageAsync(ProjAheadOutLogReportInput input)
    {
        // The filtered query is wrapped as the source of a new Queryable so that ordering and
        // paging run on the outer query. For example, WorkBillNo "A1" with CreateTimeEnd set keeps
        // only rows whose WorkBillNo contains "A1" and whose CreateTime is at or before that end.
        return await Rep.Context.Queryable(Rep.AsQueryable().IncludeNavCol().WhereIF(!string.IsNullOrEmpty(input.WorkBillNo),
            u => u.WorkBillNo.Contains(input.WorkBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.NoticeBillNo),
            u => u.NoticeBillNo.Contains(input.NoticeBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.OverNoticeBillNo),
            u => u.OverNoticeBillNo.Contains(input.OverNoticeBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.OverWorkBillNo),
            u => u.OverWorkBillNo.Contains(input.OverWorkBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.AheadTaskBillNo),
            u => u.AheadTaskBillNo.Contains(input.AheadTaskBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.TransferBillNo),
            u => u.TransferBillNo.Contains(input.TransferBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber),
            u => u.Material.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName),
            u => u.Material.Name.Contains(input.MaterialName))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), u => u.CreateUserName.Contains(input.CreateUserName)))
            .OrderBuilder(input, "", "Id", true).ToPagedListAsync(input.Page, input.PageSize);
    }
}
