/*
 * Resolves ERP connection settings, either for a tenant or for a tenant plus user. A tenant can be
 * picked by its organization name, which gives a tenant id for the setting service. The per-user
 * path wraps that lookup in a cache entry keyed by tenant and user. It checks the setting inside
 * that entry and lets a user's own ERP credentials replace the tenant defaults. AccountInfo runs
 * the per-user path for the current signed-in user.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.Adapter;

/// <summary>
/// Erp帐号基类
/// </summary>
public abstract class ErpAccountBaseService : ITransient
{
    /// <summary>
    /// SP
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 用户表
    /// </summary>
    protected SqlSugarRepository<SysUser> UserRep { get; }

    /// <summary>
    /// 租户表
    /// </summary>
    protected SqlSugarRepository<SysTenant> TenantRep { get; }

    /// <summary>
    /// ERP配置
    /// </summary>
    protected ErpSettingService ErpSettingService { get; }

    /// <summary>
    /// 用户管理
    /// </summary>
    protected UserManager UserManager { get; }

    /// <summary>
    /// 缓存
    /// </summary>
    protected SysCacheService CacheService { get; }

    /// <summary>
    /// 构造函数
    /// </summary>
    public ErpAccountBaseService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        UserRep = ServiceProvider.GetService<SqlSugarRepository<SysUser>>();
        TenantRep = ServiceProvider.GetService<SqlSugarRepository<SysTenant>>();
        ErpSettingService = ServiceProvider.GetService<ErpSettingService>();
        UserManager = ServiceProvider.GetService<UserManager>();
        CacheService = ServiceProvider.GetService<SysCacheService>();
    }

    /// <summary>
    /// 账户信息
    /// </summary>
    public ErpSetting AccountInfo
    {
        get
        {
            // Tenant and user come from the signed-in user, so each user gets a separate cached
            // and checked setting.
            var tenantId = UserManager.TenantId;
            var userId = UserManager.UserId;
            return GetErpSettingWithUser(tenantId, userId);
        }
    }

    /// <summary>
    /// 获取ERP配置
    /// </summary>
    /// <param name="tenantName"></param>
    /// <returns></returns>
    public ErpSetting GetErpSetting(string tenantName = "")
    {
        // Joins each tenant to its organization and, when a name is given, keeps only tenants
        // whose organization has that name; ordering by tenant Id makes the pick repeatable, so an
        // empty or blank name returns the tenant with the smallest Id.
        var tenant = TenantRep.AsQueryable()
            .LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
            .WhereIF(!string.IsNullOrWhiteSpace(tenantName), (u, v) => v.Name == tenantName)
            .OrderBy(u => u.Id)
            .First();
        if (tenant == null)
        {
            throw Oops.Bah(ErpErrorCode.ErpAccount1004);
        }

        return GetErpSetting(tenant.Id);
    }

    /// <summary>
    /// 获取ERP配置
    /// </summary>
    /// <param name="tenantId"></param>
    /// <returns></returns>
    public ErpSetting GetErpSetting(long tenantId)
    {
        // Blocks on the async lookup; GetResult rethrows a failure as the original exception, not
        // wrapped in an AggregateException.
        return ErpSettingService.GetAsync(tenantId).GetAwaiter().GetResult();
    }

    /// <summary>
    /// 获取帐号信息
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public ErpSetting GetErpSettingWithUser(SysUser user)
    {
        // TenantId is nullable, and reading Value on a user without a tenant throws
        // InvalidOperationException.
        return GetErpSettingWithUser(user.TenantId.Value, user.Id);
    }

    /// <summary>
    /// 获取帐号信息
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="userId"></param>
    /// <returns></returns>
    private ErpSetting GetErpSettingWithUser(long tenantId, long userId)
    {
        // The key joins tenant and user, e.g. tenant 5 and user 9 give "erpSetting:5:9", so two
        // users of one tenant get separate entries.
        string key = $"erpSetting:{tenantId}:{userId}";
        return CacheService.GetOrAdd(key, _ =>
        {
            var user = UserRep.GetFirst(u => u.Id == userId);
            var erpSetting = GetErpSetting(tenantId);
            if (erpSetting == null)
            {
                throw Oops.Bah(ErpErrorCode.ErpAccount1000);
            }

            if (string.IsNullOrEmpty(erpSetting.ServerUrl))
            {
                throw Oops.Bah(ErpErrorCode.ErpAccount1001);
            }

            // The user's own ERP name and password replace the tenant defaults before the next
            // check, so a user with personal credentials passes even when the tenant has no
            // default user name.
            if (!string.IsNullOrEmpty(user.ErpUserName))
            {
                erpSetting.DefUserName = user.ErpUserName;
                erpSetting.DefPassword = user.ErpPassword;
            }

            if (string.IsNullOrEmpty(erpSetting.DefUserName))
            {
                throw Oops.Bah(ErpErrorCode.ErpAccount1002);
            }

            return erpSetting;
        }, -1);
    }
}
