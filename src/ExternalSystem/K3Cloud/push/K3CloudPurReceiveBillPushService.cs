/*
 * Pushes local receipt data to Kingdee Cloud as a purchase receipt bill, registered under a named
 * key. It creates a nested handle over the repository's database context that queries only the SHD
 * bill type. After a push, the handle passes the result to the base handle and then writes no
 * remote identifiers back to local records.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Kingdee.CDP.WebApi.SDK.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

/// <summary>
/// 收货单推送至 金蝶云星空 采购收货单
/// </summary>
[Injection(Named = $"K3Cloud:PurReceiveBillPush")]
public class K3CloudPurReceiveBillPushService : K3CloudBasePushService<StkReceivePushData>
{
    public K3CloudPurReceiveBillPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkReceivePushData> GetPushQuery()
    {
        // A fresh handle is created per call and shares the repository's SqlSugar context.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    private class InnerPushQuery : StkReceivePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes => new List<string>() { "SHD" };

        public override async Task UpdateFlag(List<StkReceivePushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // All recording of the push outcome comes from this base call, and nothing further is
            // done on success.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
        }
    }
}
