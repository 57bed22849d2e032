/*
 * Runs a named background push of miscellaneous outbound bills to K3Cloud, reusing an
 * outbound-stock push handler with an empty rule id and source form and no quantity summing before
 * the push. The inner handler limits the base query to bill type "QTCKD". Once the base has
 * updated the push flags and the push has succeeded, it reads the created STK_MisDelivery bill
 * back by its bill number. It then stores the remote id and bill number on the local header, and
 * copies each remote entry id onto the local entry whose sequence number matches.
 */
using Furion.RemoteRequest;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

/// <summary>
/// 其他出库推送异步后台任务服务
/// </summary>
[Injection(Named = "K3Cloud:StkMisDeliveryPush")]
public class K3CloudStkMisDeliveryPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : K3CloudBasePushService<StkOutStockPushData>(scopeFactory, serviceProvider)
{
    /// <summary>
    /// 获取推送处理器实例方法：根据创建时的参数重新创建一个新的实例并返回
    /// </summary>
    /// <returns></returns>
    protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
    {
        // A new handler is built for every call, and it uses the repository's database context for
        // its queries and updates.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";
    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    /// <summary>
    /// Adds nothing to the push object beyond what the base method sets.
    /// </summary>
    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkOutStockPushData localObject, Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
    }

    /// <summary>
    /// 其他出库单推送处理器
    /// </summary>
    private class InnerPushQuery : StkOutStockSourceCGTLPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// Bill type code passed to the base handler, which uses it to choose the local bills to
        /// push.
        /// </summary>
        protected override List<string> QueryBillTypes => ["QTCKD"];

        public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update always runs first, and a failed push returns before any remote ids
            // are written.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // Only the first object's bill is written back, so every object in the list is
            // expected to belong to that bill, and an empty list makes First throw.
            var firstLocalObject = localObjects.First();
            // The remote sequence field is aliased to FEntrySeq, so the matching below uses the
            // same key name as the return push does.
            List<Dictionary<string, object>> billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "STK_MisDelivery",
                FieldKeys = new() { "FID", "FBillNo", "FEntity_FEntryID AS FEntryID", "FEntity_FSEQ AS FEntrySeq" },
                Filters = new() { new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo) }
            });
            // Reloads the header together with its entries so that both can be updated from the
            // remote result.
            var stkReceive = await Context.Queryable<StkOutStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkReceive).ExecuteCommandAsync();
            foreach (var entry in stkReceive.Entries)
            {
                // For example, the local entry with Seq 1 receives the FEntryID of the remote row
                // whose FEntrySeq is 1, and an entry with no matching row is left unchanged.
                var billRow = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (billRow != null)
                {
                    entry.EsEntryId = billRow["FEntryID"]?.ToString() ?? "";
                }
            }
            // All entries are saved in one update after their ids have been set.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
