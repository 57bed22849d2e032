/*
 * Exposes anonymous HTTP GET endpoints that pull data from, or push data to, an external system on
 * behalf of a named tenant. Each HTTP action first calls SetContext, which finds the tenant and
 * its SysAdmin user, installs that user as the current HttpContext and applies
 * SqlSugarSetup.SetDbAop to the configured connections. It then calls the matching NonAction
 * overload. That overload looks up a named pull or push service by "esType:settingNumber" and
 * forwards the call. The handler results are reduced to their non-empty messages, joined by CRLF.
 */
using Furion.DataValidation;
using Furion.FriendlyException;
using Magicodes.IE.Core;
using Mapster;
using System.Linq;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Lanvirex.Application.ExternalSystem.Dto;
using Microsoft.Extensions.Configuration;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 外部系统同步服务
/// </summary>
[ApiDescriptionSettings("外部系统同步服务", Name = "ExternalSync", Order = 100)]
[AllowAnonymous]//允许匿名访问
public class ExternalSyncService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 同步服务拉取者实例
    /// </summary>
    protected INamedServiceProvider<IEsSyncPullService> EsSyncPullServices { get; }
    /// <summary>
    /// 同步服务推送者实例
    /// </summary>
    protected INamedServiceProvider<IEsSyncPushService> EsSyncPushServices { get; }
    protected SqlSugarRepository<SysUser> UserRep { get; }
    protected SqlSugarRepository<SysTenant> TenantRep { get; }
    protected IHttpContextAccessor HttpContextAccessor { get; }

    /// <summary>
    /// Constructor injection only stores the dependencies; the named-service providers are resolved
    /// per call, so no sync service is created until an endpoint runs.
    /// </summary>
    public ExternalSyncService(
        INamedServiceProvider<IEsSyncPullService> esSyncPullServices,
        INamedServiceProvider<IEsSyncPushService> esSyncPushServices,
        SqlSugarRepository<SysUser> userRep,
        SqlSugarRepository<SysTenant> tenantRep,
        IHttpContextAccessor httpContextAccessor)
    {
        EsSyncPullServices = esSyncPullServices;
        EsSyncPushServices = esSyncPushServices;
        UserRep = userRep;
        TenantRep = tenantRep;
        HttpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// 外部系统同首次同步调用入口
    /// </summary>
    /// <param name="tenantName"></param>
    /// <param name="pullInput"></param>
    [HttpGet("pullByLastPullTime")]
    public async Task<string> PullByLastPullTime([FromQuery] string tenantName,[FromQuery] EsSyncPullInput pullInput)
    {
        //设置上下文
        SetContext(tenantName);
        // SetContext must run first, because the pull service executes under the HttpContext and
        // database AOP it installs.
        var esSyncHandleResults = await PullByLastPullTime(pullInput);
        var messages = new List<string>();
        // Results whose Message is null or "" are dropped, so messages "A", "", null and "B" yield
        // "A\r\nB"; an empty result list returns an empty string.
        messages.AddRange(esSyncHandleResults.Where(u => !string.IsNullOrEmpty(u.Message)).Select(u=> u.Message));
        return string.Join("\r\n", messages);
    }

    /// <summary>
    ///  外部系统同首次同步调用入口
    /// </summary>
    /// <param name="pullInput"></param>
    [NonAction]
    public async Task<List<EsSyncHandleResult>> PullByLastPullTime(EsSyncPullInput pullInput)
    {
        // Throws through GetPullServiceInstance when EsType or SettingNumber is empty or no
        // service is registered under that pair; otherwise the service decides the time window
        // itself.
        return await GetPullServiceInstance(pullInput.EsType, pullInput.SettingNumber).PullByLastPullTime();
    }

    /// <summary>
    /// 外部系统后续同步调用入口
    /// </summary>
    /// <param name="tenantName"></param>
    /// <param name="pullInput"></param>
    /// <returns></returns>
    [HttpGet("pull")]
    public async Task<string> Pull([FromQuery] string tenantName,[FromQuery] EsSyncPullInput2 pullInput)
    {
        //设置上下文
        SetContext(tenantName);
        var esSyncHandleResults = await Pull(pullInput);
        var messages = new List<string>();
        messages.AddRange(esSyncHandleResults.Where(u => !string.IsNullOrEmpty(u.Message)).Select(u => u.Message));
        return string.Join("\r\n", messages);
    }

    /// <summary>
    /// 外部系统后续同步调用入口
    /// </summary>
    /// <returns></returns>
    [NonAction]
    public async Task<List<EsSyncHandleResult>> Pull(EsSyncPullInput2 pullInput)
    {
        // A null BillNo passes a null list rather than an empty one, leaving the service to treat
        // it as no bill filter; a value such as "B1" becomes the single-item list ["B1"].
        return await GetPullServiceInstance(pullInput.EsType, pullInput.SettingNumber)
            .Pull(pullInput.BeginTime, pullInput.EndTime, pullInput.BillNo == null ? null : new List<string> { pullInput.BillNo });
    }

    /// <summary>
    /// 外部系统首次推送入口
    /// </summary>
    /// <param name="tenantName"></param>
    /// <param name="pushInput"></param>
    [HttpGet("pushByLastPushTime")]
    public async Task<string> PushByLastPushTime([FromQuery] string tenantName, [FromQuery] EsSyncPushInput pushInput)
    {
        //设置上下文
        SetContext(tenantName);
        // As with pulling, the tenant context is set before the push service is resolved and run.
        var esSyncHandleResults = await PushByLastPushTime(pushInput);
        var messages = new List<string>();
        messages.AddRange(esSyncHandleResults.Where(u => !string.IsNullOrEmpty(u.Message)).Select(u => u.Message));
        return string.Join("\r\n", messages);
    }

    /// <summary>
    /// 外部系统首次推送入口
    /// </summary>
    /// <param name="pushInput"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<List<EsSyncHandleResult>> PushByLastPushTime(EsSyncPushInput pushInput)
    {
        // The push service works from its own last-push time; only the type and setting number
        // come from the caller.
        return await GetPushServiceInstance(pushInput.EsType, pushInput.SettingNumber).PushByLastPushTime();
    }

    /// <summary>
    /// 外部系统后续推送入口
    /// </summary>
    /// <param name="tenantName"></param>
    /// <param name="pushInput"></param>
    /// <returns></returns>
    [HttpGet("push")]
    public async Task<string> Push([FromQuery] string tenantName, [FromQuery] EsSyncPushInput2 pushInput)
    {
        //设置上下文
        SetContext(tenantName);
        var esSyncHandleResults = await Push(pushInput);
        var messages = new List<string>();
        messages.AddRange(esSyncHandleResults.Where(u => !string.IsNullOrEmpty(u.Message)).Select(u => u.Message));
        return string.Join("\r\n", messages);
    }

    /// <summary>
    /// 外部系统后续推送入口
    /// </summary>
    /// <param name="pushInput"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<List<EsSyncHandleResult>> Push(EsSyncPushInput2 pushInput)
    {
        // Same BillNo rule as Pull: null stays null, and a value is wrapped in a one-element list.
        return await GetPushServiceInstance(pushInput.EsType, pushInput.SettingNumber)
            .Push(pushInput.BeginTime, pushInput.EndTime, pushInput.BillNo == null ? null : new List<string> { pushInput.BillNo });
    }

    #region 抽象

    /// <summary>同步服务拉取者类型 自定义实现类实例
    /// </summary>
    /// <param name="esType">同步服务类型</param>
    /// <param name="settingNumber">同步服务编号 外部接口配置的编码</param>
    protected IEsSyncPullService GetPullServiceInstance(string esType,string settingNumber)
    {
        if (string.IsNullOrEmpty(esType)) throw Oops.Bah(EsErrorCode.Es1000, "esType");
        if (string.IsNullOrEmpty(settingNumber)) throw Oops.Bah(EsErrorCode.Es1000, "settingNumber");
        // The service name is the two inputs joined by a colon, e.g. esType "T" and settingNumber
        // "N" give "T:N"; it must match the name the implementation was registered under.
        var service = EsSyncPullServices.GetService<ITransient>($"{esType}:{settingNumber}");
        // Es1001 receives the setting number, type and interface name so the error identifies
        // which registration is missing.
        if (service == null) throw Oops.Bah(EsErrorCode.Es1001,settingNumber, esType, "IEsSyncPullService");
        return service;
    }

    /// <summary>同步服务推送者类型 自定义实现类实例
    /// </summary>
    /// <param name="esType">同步服务类型</param>
    /// <param name="settingNumber">同步服务编号 外部接口配置的编码</param>
    protected IEsSyncPushService GetPushServiceInstance(string esType, string settingNumber)
    {
        if (string.IsNullOrEmpty(esType)) throw Oops.Bah(EsErrorCode.Es1000, "esType");
        if (string.IsNullOrEmpty(settingNumber)) throw Oops.Bah(EsErrorCode.Es1000, "settingNumber");
        // Same naming rule as the pull lookup, but resolved from the push provider, so one key can
        // map to different pull and push implementations.
        var service = EsSyncPushServices.GetService<ITransient>($"{esType}:{settingNumber}");
        if (service == null) throw Oops.Bah(EsErrorCode.Es1001, settingNumber, esType, "IEsSyncPushService");
        return service;
    }

    /// <summary>
    /// 外部调用库租户切换
    /// </summary>
    protected void SetContext(string tenantName = "")
    {
        // With a blank tenantName the name filter is skipped, and the tenant with the lowest Id is
        // used. Otherwise the tenant is matched by the Name of its joined SysOrg, and the lowest
        // Id wins when several orgs share that name.
        var tenant = TenantRep.AsQueryable()
            .LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
             .WhereIF(!string.IsNullOrWhiteSpace(tenantName),(u, v) => v.Name == tenantName)
             .OrderBy(u => u.Id)
             .First();
        // Es1002 reports the requested name when no tenant matches.
        if (tenant==null) throw Oops.Bah(EsErrorCode.Es1002, tenantName);
        
        // Filter(null, true) turns off SqlSugar's global query filters, so the lookup is decided
        // only by the account type and TenantId conditions.
        var user = UserRep.AsQueryable().Filter(null, true)
            .First(o => o.AccountType == AccountTypeEnum.SysAdmin && o.TenantId == tenant.Id);
        // The chosen SysAdmin user becomes the request's HttpContext, so later code in this
        // request runs as that user.
        HttpContextAccessor.HttpContext = user.ToHttpContext();
        
        // Starts from every configured connection ConfigId.
        var dbs = App.GetOptions<DbConnectionOptions>().ConnectionConfigs.Select(u => u.ConfigId.ToString()).ToList();
        //如果是独立数据库
        if (tenant.TenantType == TenantTypeEnum.Db)
        {
            // A tenant of type Db also gets its own Id added as a connection ConfigId, so that
            // database receives the AOP setup too.
            dbs.Add(tenant.Id.ToString());
        }
        
        foreach (var item in dbs)
        {
            // Each collected ConfigId is resolved to a connection scope and passed to SetDbAop
            // with the flag true.
            SqlSugarSetup.SetDbAop(SqlSugarSetup.ITenant.GetConnectionScope($"{item}"), true);
        }
    }
     
    #endregion
}
