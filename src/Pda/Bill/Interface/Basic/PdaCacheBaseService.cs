/*
 * Looks up a registered lookup model (basic data or source bill) by key and removes a
 * transaction's temporary store from the system cache. It gets its services through the injected
 * provider and the named resolver.
 */
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// Pda 缓存服务的基类: 取选择模型, 删除暂存
/// </summary>
public class PdaCacheBaseService : ITransient
{
    protected IServiceProvider _serviceProvider { get; set; }

    /// <summary>按类型名取新的模型实例</summary>
    protected Func<string, ITransient, object> _resolveNamed { get; set; }

    public PdaCacheBaseService(IServiceProvider serviceProvider, Func<string, ITransient, object> resolveNamed)
    {
        _serviceProvider = serviceProvider;
        _resolveNamed = resolveNamed;
    }

    /// <summary>取选择模型(基础资料或源单)的新实例</summary>
    public IPdaLookupModel GetPdaBasicModel(string lookupKey)
    {
        // A null key and an unregistered key both lead to the same localized business error.
        if (lookupKey == null || !PdaProxy.BasicModels.TryGetValue(lookupKey, out var model))
        {
            throw Oops.Bah(L.Text["没有找到LookupModel的Key[{0}]", lookupKey]);
        }

        // The registered instance only supplies a type name for the resolver. It is itself
        // returned when resolution gives null or an object that does not implement
        // IPdaLookupModel.
        return _resolveNamed(model.GetType().Name, null) as IPdaLookupModel ?? model;
    }

    /// <summary>删除事务的暂存数据</summary>
    public void DeleteTempStore(long tranId)
    {
        // The cache key is the pda_tempstore_ prefix followed by the transaction id.
        App.GetService<SysCacheService>(_serviceProvider).Remove($"pda_tempstore_{tranId}");
    }
}
