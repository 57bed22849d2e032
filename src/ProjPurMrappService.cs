/*
 * Defines a paged-query service for per-order delivery inspection records and the input type it
 * accepts. PageAsync projects each record to its Id only, wraps that as a subquery, then sorts and
 * pages it. Everything else, including the repository, comes from BaseBillService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 按单配送检验服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjPurMrapp", Order = 100)]
public class ProjPurMrappService : BaseBillService<ProjPurMrapp, ProjPurMrappInput, Dictionary<string, object>>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Reads the "Account" claim of the request's user, giving null when that claim is absent.
    /// </summary>
    protected string CurUserCode => App.User.FindFirst("Account")?.Value;

    /// <summary>
    /// Passes both dependencies to the base class and adds no state of its own.
    /// </summary>
    public ProjPurMrappService(IServiceProvider serviceProvider, SqlSugarRepository<ProjPurMrapp> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 分页查询按单配送检验单
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjPurMrappInput input)
    {
        // Each returned row holds only Id. Wrapping the projection in Queryable(...) and then
        // using Clone and Select<object> lets OrderBuilder sort and page the projected columns,
        // with Id as the fallback sort field.
        return await Rep.Context.Queryable(Rep.AsQueryable()
                        .Select(x => new
                        {
                            x.Id
                        }))
                        .Clone()
                        .Select<object>(u => u)
                        .OrderBuilder(input, "", nameof(ProjPurMrapp.Id), true)
                        .ToPagedListAsync(input.Page, input.PageSize);
    }
}

#region 输入参数

/// <summary>
/// BarcodeStatus and both arrival dates are nullable, so an unset value can be told apart from a
/// real status or date.
/// </summary>
public class ProjPurMrappInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 源单号
    /// </summary>
    public string SourceBillNo { get; set; }

    /// <summary>
    /// 条码状态
    /// </summary>
    public BarcodeStatus? BarcodeStatus { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 物理规格
    /// </summary>
    public string MaterialSpec { get; set; }

    /// <summary>
    /// 批次号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    public string SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierName { get; set; }

    /// <summary>
    /// 到货方式
    /// </summary>
    public string DeliveryType { get; set; }

    /// <summary>
    /// 到货时间（开始）
    /// </summary>
    public DateTime? ArriveDateBegin { get; set; }

    /// <summary>
    /// 到货时间（结束）
    /// </summary>
    public DateTime? ArriveDateEnd { get; set; }
}
#endregion
