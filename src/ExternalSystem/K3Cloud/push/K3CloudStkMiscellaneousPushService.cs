/*
 * Pushes local stock adjustment data to Kingdee Cloud as a miscellaneous inbound bill, then copies
 * the created bill's identifiers back to the local adjustment. The service exposes a rule id, a
 * source form id and a no-summing setting, and delegates querying to a nested handle limited to
 * the QTRKD bill type over the repository's context. Once the base handle has recorded the result,
 * a successful push queries the remote bill's entry rows by the returned bill number. The local
 * adjustment is then reloaded with its entries, and the header and entries are updated in two
 * separate saves.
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
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

/// <summary>
/// 库存调整单推送至 金蝶云星空 其他入库单
/// </summary>
[Injection(Named = $"K3Cloud:StkMiscellaneousPush")]
public class K3CloudStkMiscellaneousPushService : K3CloudBasePushService<StkAdjustmentPushData>
{
    public K3CloudStkMiscellaneousPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkAdjustmentPushData> GetPushQuery()
    {
        // Each call builds a new handle that reuses the repository's context for its reads and
        // writes.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    private class InnerPushQuery : StkAdjustmentPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes => new List<string>() { "QTRKD" };

        public override async Task UpdateFlag(List<StkAdjustmentPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // Base result handling always runs first, and on failure the method stops before any
            // remote query.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // An empty batch throws here, and only the first object's bill id determines which
            // adjustment is updated.
            var firstLocalObject = localObjects.First();
            // Queries the remote bill whose number equals the pushed target number, reading entry
            // id and sequence under the FEntryID and FEntrySeq aliases.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "STK_MISCELLANEOUS",
                FieldKeys = new()
                {
                    "FID",
                    "FBillNo",
                    "FEntity_FEntryID AS FEntryID",
                    "FEntity_FSEQ AS FEntrySeq"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });
            // FirstAsync returns null when no adjustment has that id, and the assignments that
            // follow would then throw.
            var stkReceive = await Context.Queryable<StkAdjustment>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            // The header is saved before the entry loop, so it stays updated even if entry
            // matching later fails.
            await Context.Updateable(stkReceive).ExecuteCommandAsync();
            foreach (var entry in stkReceive.Entries)
            {
                // Convert.ToInt32 turns the remote sequence into an int for matching: a local
                // entry with Seq 3 pairs with the remote row whose FEntrySeq is 3, and unmatched
                // entries are left unchanged.
                var item = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (item != null)
                {
                    entry.EsEntryId = item["FEntryID"]?.ToString() ?? "";
                }
            }
            // Saves the whole entry list in one batch, whether or not each entry was matched.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
