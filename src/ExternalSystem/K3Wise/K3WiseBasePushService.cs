/*
 * Base for K3 Wise push tasks that resolves ErpInterface from the service provider once at
 * construction and exposes it to subclasses. All other behaviour is inherited from
 * BaseEsSyncPushService.
 */
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Application.ExternalSystem.Dto;

namespace Lanvirex.Application.ExternalSystem.K3Wise;

public abstract class K3WiseBasePushService<TLocalObject> : BaseEsSyncPushService<TLocalObject> 
    where TLocalObject : EsBasePush
{
    /// <summary>
    /// 接口
    /// </summary>
    protected ErpInterface WiseInterface { get; }

    protected K3WiseBasePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
        WiseInterface = serviceProvider.GetService<ErpInterface>();
    }
}
