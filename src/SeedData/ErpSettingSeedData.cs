/*
 * Seeds at most one ErpSetting, read from the ErpSetting configuration section, and fills in
 * default tenant and Id values.
 */
using Microsoft.Extensions.Configuration;

namespace Lanvirex.Application.SeedData;

/// <summary>
/// ERP连接设置种子：appsettings 的 "ErpSetting" 节，写入登录用户的租户
/// </summary>
public class ErpSettingSeedData : ISqlSugarEntitySeedData<ErpSetting>
{
    public IEnumerable<ErpSetting> HasData()
    {
        var section = App.Configuration.GetSection("ErpSetting");
        var setting = section.Get<ErpSetting>();
        // A missing section or an empty ServerUrl seeds nothing.
        if (setting == null || string.IsNullOrEmpty(setting.ServerUrl)) return [];
        if (setting.TenantId == 0) setting.TenantId = App.Configuration.GetValue<long>("SignInUser:TenantId");
        // An Id of 0 takes the tenant Id, so tenant 5 gives Id 5.
        if (setting.Id == 0) setting.Id = setting.TenantId;
        return [setting];
    }
}
