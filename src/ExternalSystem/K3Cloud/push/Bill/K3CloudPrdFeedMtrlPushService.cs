/*
 * Configures the K3 Cloud push of local outbound stock bills as production feed-material bills
 * (form PRD_FeedMtrl), then backfills the ids that K3 Cloud created. The named-injection service
 * builds a private handler from its service provider and repository context. That handler reuses
 * the stock-outbound source handler, limits local bill types to one code and extends UpdateFlag.
 * After the base flag update, and only for a successful push, it reads the created bill back and
 * writes its id, number and entry ids onto the local StkOutStock and its entries.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Linq;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 金蝶云星空推送 生产补料单推送
/// </summary>
[Injection(Named = "K3Cloud:PrdFeedMtrlPush")]
public class K3CloudPrdFeedMtrlPushService : K3CloudBasePushService<StkOutStockPushData>
{
    public K3CloudPrdFeedMtrlPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    /// <inheritdoc/>
    protected override bool IsSumQtyToBeforePush => false;

    /// <summary>
    /// 生产补料单处理
    /// 源单：生产领料单
    /// </summary>
    private class InnerPushQuery : StkOutStockSourcePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes => new() { "SCBLD" };

        /// <summary>
        /// 回填目标单据id和revisionId
        /// </summary>
        /// <param name="localObjects"></param>
        /// <param name="esSyncPushResult"></param>
        /// <returns></returns>
        public async override Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update runs whatever the outcome; the K3 Cloud backfill below runs only for
            // a successful push.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // First throws on an empty list, and only this item's bill is backfilled. The query
            // below reads rows of the pushed bill by its number, with entry id and sequence
            // aliased as FEntryID and FEntrySeq.
            var firstLocalObject = localObjects.First();

            //查一下目标单据，获取id 分录id 更新内容
            var billList = await K3CloudInterface.GetK3CloudClient()
                .QueryBillData(new QueryBillParam()
                {
                    FormId = "PRD_FeedMtrl",
                    FieldKeys = new()
                    {
                        "FID",
                        "FBillNo",
                        "FEntity_FEntryID AS FEntryID",
                        "FEntity_FSeq AS FEntrySeq",
                    },
                    Filters = new()
                    {
                        new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                    }
                });

            //回填ES id
            var stkReceive = await Context.Queryable<StkOutStock>()
                .Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            // Header ids come from the push result itself, not from the queried rows, and are
            // saved in a separate command before the entries.
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkReceive).ExecuteCommandAsync();
            foreach (var entry in stkReceive.Entries)
            {
                // Lines are matched by sequence: a local entry with Seq 2 takes FEntryID from the
                // row whose FEntrySeq converts to 2, and among duplicate rows the first wins.
                var firstItem = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (firstItem != null)
                {
                    entry.EsEntryId = firstItem["FEntryID"]?.ToString() ?? "";
                }
            }
            // Every loaded entry is written back in one batch, including unmatched ones, which
            // keep their previous EsEntryId.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
