/*
 * Runs a named background push of production return bills to K3Cloud, reusing the inbound-stock
 * push pipeline with an empty rule id and source form and no quantity summing before the push. The
 * inner handler limits the base query to bill type "SCTLD". After the base flag update, and only
 * on success, it reads the created PRD_ReturnMtrl bill back by bill number. It then writes the
 * remote id and bill number onto the local header, and each remote entry id onto the local entry
 * with the same sequence number.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 生产退料推送异步后台任务服务
/// </summary>
[Injection(Named = "K3Cloud:PrdReturnMtrlPush")]
public class K3CloudPrdReturnMtrlPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : K3CloudBasePushService<StkInStockPushData>(scopeFactory, serviceProvider)
{
    /// <summary>
    /// 获取推送处理器实例方法：根据创建时的参数重新创建一个新的实例并返回
    /// </summary>
    /// <returns></returns>
    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        // Each call builds a new handler and passes it the repository's database context, so the
        // write-back runs on the same client as the service.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }
    protected override string RuleId => "";


    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;


    /// <summary>
    /// 生产退料单推送处理器
    /// </summary>
    private class InnerPushQuery : StkInStockStkInNoticePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// Bill type code handed to the base handler, which decides which local bills are collected
        /// for this push.
        /// </summary>
        protected override List<string> QueryBillTypes => ["SCTLD"];


        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base flag update runs whatever the outcome, while the remote ids below are
            // written only after a successful push.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // Only the first object's bill id is read, so other bills in the list get no
            // write-back here, and an empty list makes First throw.
            var firstLocalObject = localObjects.First();
            // The entry id and sequence are aliased so each returned row can be matched to a local
            // entry by line number.
            List<Dictionary<string, object>> billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "PRD_ReturnMtrl",
                FieldKeys = new() { "FID", "FBillNo", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq" },
                Filters = new() { new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo) }
            });
            var stkReceive = await Context.Queryable<StkInStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkReceive).ExecuteCommandAsync();
            foreach (var entry in stkReceive.Entries)
            {
                // For example, a local entry with Seq 3 takes the FEntryID of the remote row whose
                // FEntrySeq is 3, and an entry with no matching row keeps its earlier EsEntryId.
                var billRow = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (billRow != null)
                {
                    entry.EsEntryId = billRow["FEntryID"]?.ToString() ?? "";
                }
            }
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
