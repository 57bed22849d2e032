using Admin.NET.Core;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem;

public class BaseEsSyncPushService<T>
{
    protected virtual Task<EsSyncPushResult> SaveEsObject(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser) => throw new NotImplementedException();
    protected virtual BasePushHandle<T> GetPushQuery() => throw new NotImplementedException();
    protected virtual Task AfterSetPushObject(EsSyncPushSetting pushSetting, T localObject, Dictionary<string, object?> pushObject) => throw new NotImplementedException();
    public BaseEsSyncPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) { }
}
