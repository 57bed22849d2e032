/*
 * Pushes local stock transfer data to Kingdee Cloud as a direct transfer bill generated from a
 * transfer application, then writes the new bill's identifiers back to the local bill. The service
 * supplies the conversion rule id and source form id, and hands querying and result handling to a
 * nested handle that shares the repository's database context. After the base handle records the
 * push result, a successful push triggers a query for the target bill's entry rows by bill number.
 * The local transfer and its entries are then reloaded and stamped with the remote id, the remote
 * bill number and, matched by line sequence, each entry's remote entry id.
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

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

/// <summary>
/// 调拨单 按调拨申请单下推 推送至 金蝶云星空 直接调拨单
/// </summary>
[Injection(Named = $"K3Cloud:StkTransferDirectSource")]
public class K3CloudStkTransferDirectSourcePushService : K3CloudBasePushService<StkTransferPushData>
{
    public K3CloudStkTransferDirectSourcePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkTransferPushData> GetPushQuery()
    {
        // A new handle is built on each call over the repository's context, so its reads and
        // updates use the same SqlSugar client.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => $"StkTransferApply-StkTransferDirect";

    protected override string SourceFormId => $"STK_TRANSFERAPPLY";

    protected override bool IsSumQtyToBeforePush => false;

    private class InnerPushQuery : StkTransferPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// Supplies the single bill type code KCDBD as the handle's QueryBillTypes.
        /// </summary>
        protected override List<string> QueryBillTypes => new List<string>() { "KCDBD" };

        public override async Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base handle runs on every outcome, and only a successful push goes on to the
            // write-back below.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // First() throws on an empty list, and only the first object's bill id is used for the
            // write-back.
            var firstLocalObject = localObjects.First();
            // Returns one row per entry of the remote bill whose number equals the pushed target
            // number, with entry id and sequence aliased so they can be read as FEntryID and
            // FEntrySeq.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "STK_TransferDirect",
                FieldKeys = new()
                {
                    "FID",
                    "FBillNo",
                    "FBillEntry_FEntryID AS FEntryID",
                    "FBillEntry_FSeq AS FEntrySeq"
                },
                    Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });
            var stkTransfer = await Context.Queryable<StkTransfer>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkTransfer.EsId = esSyncPushResult.TargetId;
            stkTransfer.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkTransfer).ExecuteCommandAsync();
            foreach (var entry in stkTransfer.Entries)
            {
                // Entries are matched by sequence: a local entry with Seq 2 takes the remote row
                // whose FEntrySeq converts to 2, and an entry with no match keeps its current
                // EsEntryId.
                var item = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (item != null)
                {
                    // A null remote entry id is stored as an empty string.
                    entry.EsEntryId = item["FEntryID"]?.ToString() ?? "";
                }
            }
            // Every loaded entry is saved in one batch update, unmatched ones included.
            await Context.Updateable(stkTransfer.Entries).ExecuteCommandAsync();
        }
    }
}
