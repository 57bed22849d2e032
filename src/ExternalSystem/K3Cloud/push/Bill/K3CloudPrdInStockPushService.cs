/*
 * Configures the K3 Cloud push of local inbound stock bills as production inbound bills, through a
 * private handler built on the stock-inbound notice handler. The handler narrows local bill types
 * to one code and overrides UpdateFlag, but it adds nothing after the base update.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 金蝶云星空推送 生产入库单推送
/// </summary>
[Injection(Named = "K3Cloud:PrdInStockPush")]
public class K3CloudPrdInStockPushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudPrdInStockPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        // A new handler is created on each call and shares the service provider and repository
        // context.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    /// <inheritdoc/>
    protected override bool IsSumQtyToBeforePush => false;

    /// <summary>
    /// 生产入库单处理
    /// 源单：生产入库单
    /// </summary>
    private class InnerPushQuery : StkInStockStkInNoticePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// Replaces the base handler's bill-type list with the single code SCRKD.
        /// </summary>
        protected override List<string> QueryBillTypes => new() { "SCRKD" };

        /// <summary>
        /// 回填目标单据id和revisionId
        /// </summary>
        /// <param name="localObjects"></param>
        /// <param name="esSyncPushResult"></param>
        /// <returns></returns>
        public async override Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // Flagging is left to the base handler; unlike the outbound services here, no ids are
            // read back from K3 Cloud.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
        }
    }
}
