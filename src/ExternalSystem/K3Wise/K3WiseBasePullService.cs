/*
 * Base for pull tasks that read K3 Wise data through the ErpInterface taken from the service
 * provider at construction. It also tells the shared pull pipeline which local property holds the
 * bill number, chosen from the base class of the entity type.
 */
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Wise;

/// <summary>
/// 拉取金蝶云单据任务
/// </summary>
/// <typeparam name="TLocalObject"></typeparam>
/// <typeparam name="TLocalObjectDetail"></typeparam>
public abstract class K3WiseBasePullService<TLocalObject, TLocalObjectDetail>
    : BaseEsSyncPullService<TLocalObject, TLocalObjectDetail>
    where TLocalObject : EntityBase, new()
    where TLocalObjectDetail : class,new()
{
    /// <summary>
    /// 接口
    /// </summary>
    protected ErpInterface WiseInterface { get; }

    /// <summary>
    /// 创建一个新的服务实例
    /// </summary>
    protected K3WiseBasePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
        WiseInterface = serviceProvider.GetService<ErpInterface>();
    }

    /// <summary>
    /// 获取本地单据保存的单号字段
    /// </summary>
    /// <returns></returns>
    protected override string GetLocalObjectSavedBillNoField()
    {
        // Base-data entities are matched on Number and document entities on BillNo. Any other
        // entity type throws at run time, so such subclasses must override this method.
        if (typeof(TLocalObject).IsSubclassOf(typeof(BdEntityBase)))
        {
            return nameof(BdEntityBase.Number);
        }

        if (typeof(TLocalObject).IsSubclassOf(typeof(BillEntityBase)))
        {
            return nameof(BillEntityBase.BillNo);
        }

        throw new NotImplementedException("Please implement the method of GetLocalObjectSavedBillNoField.");
    }
}
