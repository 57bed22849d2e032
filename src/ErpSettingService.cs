/*
 * Keeps one connection settings row per tenant. GetAsync returns the stored row; on the first
 * request it inserts a new one that holds only a Yitter-generated Id and the TenantId. UpdateAsync
 * writes a posted row back by its key and then drops cached entries under the tenant's prefix, so
 * later reads come from the database.
 */
using Yitter.IdGenerator;
using Admin.NET.Core.Service;
using Mapster;

namespace Lanvirex.Application;

[ApiDescriptionSettings("默认业务分组", Name = "ErpSetting", Order = 100)]
public class ErpSettingService : IDynamicApiController, ITransient
{
    protected SqlSugarRepository<Core.Entity.ErpSetting> Rep { get; }
    protected SysCacheService CacheService { get; }

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="serviceProvider"></param>
    public ErpSettingService(IServiceProvider serviceProvider)
    {
        Rep = serviceProvider.GetService<SqlSugarRepository<Core.Entity.ErpSetting>>();
        CacheService = serviceProvider.GetService<SysCacheService>();

    }

    /// <summary>
    /// 获取连接信息
    /// </summary>
    [HttpGet("get")]
    public async Task<Core.Entity.ErpSetting> GetAsync(long tenantId)
    {
        var erpSetting = await Rep.GetFirstAsync(u => u.TenantId == tenantId);
        if (erpSetting != null) return erpSetting;
        // Only the Id and TenantId are set here; every other field keeps its default until
        // UpdateAsync writes real values.
        erpSetting = new Core.Entity.ErpSetting { Id = YitIdHelper.NextId(), TenantId = tenantId };
        await Rep.InsertAsync(erpSetting);
        return erpSetting;

    }

    /// <summary>
    /// 更新连接信息
    /// </summary>
    /// <param name="input">连接信息</param>
    [HttpPost("update")]
    public async Task UpdateAsync(Core.Entity.ErpSetting input)
    {
        var setting = input.Adapt<Core.Entity.ErpSetting>();
        await Rep.UpdateAsync(setting);

        //清空缓存
        var buildCacheKey = $"erpSetting:{setting.TenantId}";
        // For tenant 7 the prefix is erpSetting:7, and removing it after the update keeps old
        // settings from being served.
        CacheService.RemoveByPrefixKey(buildCacheKey);
    }
}
