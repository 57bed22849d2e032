/*
 * Serves paged reads of customer barcode print log records and single-record reads by id. The
 * paged query left-joins each log row to its customer, material and report template, then projects
 * the columns a list view needs. It wraps that projection as a subquery and applies sorting and
 * paging to the outer query. Because the joins are left joins, a log row whose customer, material
 * or template is missing still appears, with those columns null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 客户条码打印记录服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjPrdMoCustomerPrintLog", Order = 100)]
public class ProjPrdMoCustomerPrintLogService : BaseBillService<ProjPrdMoCustomerPrintLog, ProjPrdMoCustomerPrintInput, Dictionary<string, object>>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Reads the "Account" claim of the request's user, giving null when that claim is absent.
    /// </summary>
    protected string CurUserCode => App.User.FindFirst("Account")?.Value;

    protected K3CloudInterface K3CloudInterface { get; }

    public ProjPrdMoCustomerPrintLogService(IServiceProvider serviceProvider, SqlSugarRepository<ProjPrdMoCustomerPrintLog> rep) : base(serviceProvider, rep)
    {
        // GetService returns null instead of throwing when no K3CloudInterface is registered, so
        // code using this property must allow for null.
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
    }

    /// <summary>
    /// 分页查询客户条码打印记录
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjPrdMoCustomerPrintInput input)
    {
        // The projection is passed to Queryable(...) so the joins run as an inner subquery, and
        // OrderBuilder and paging act on the projected columns. Clone and Select<object> turn the
        // typed projection into an untyped query that fits the dictionary result type.
        // OrderBuilder is given Id as its fallback sort field.
        return await Rep.Context.Queryable(Rep.AsQueryable()
                            .LeftJoin<BdCustomer>((t, bc) => t.CustomerId == bc.Id)
                            .LeftJoin<BdMaterial>((t, bc, bm) => t.MaterialId == bm.Id)
                            .LeftJoin<SysReportTemplate>((t, bc, bm, report) => report.Id == t.ReportTemplateId)
                            .Select((t, bc, bm, report) => new
                            {
                                t.CreateTime,
                                t.CreateUserName,
                                t.Id,
                                t.SeriesNo,
                                t.SizeColor,
                                CustomerNumber = bc.Number,
                                CustomerName = bc.Name,
                                MaterialNumber = bm.Number,
                                MaterialName = bm.Name,
                                ReportTemplateName = report.Name,
                                ReportTemplateNumber = report.Number,
                                t.EsBillNo
                            }))
                            .Clone()
                            .Select<object>(u => u)
                            .OrderBuilder(input, "", nameof(ProjPrdMoCustomerPrintLog.Id), true)
                            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 获取客户条码打印记录
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<ProjPrdMoCustomerPrintLog> GetAsync([FromQuery] IdInput input)
    {
        // Only delegates to the base class; the override exists so [FromQuery] makes IdInput bind
        // from the query string.
        return await base.GetAsync(input);
    }
}
