/*
 * Pushes local sales-return stock-in bills to K3 Cloud through the shared push pipeline. It then
 * writes the K3 bill id, bill number and entry ids back to the local records. The nested query
 * handle limits the inherited stock-in query to one bill type. After a successful push, it looks
 * up the created K3 bill by number and copies each K3 entry id onto the local entry with the same
 * sequence.
 */
using Kingdee.CDP.WebApi.SDK;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.ExternalSystem.K3Cloud.Push;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using SqlSugar;
using System.Reflection.Emit;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// K3销售退库单推送
/// </summary>
[Injection(Named = $"{nameof(ExternalSystemCode.K3Cloud)}:SalReturnStockPush")]
public class K3CloudSalReturnStockPushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudSalReturnStockPushService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        // The handle shares the repository's database context, so its reads and writes use the
        // same connection as the base service.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;


    /// <summary>
    /// K3销售退库单推送
    /// </summary>
    private class InnerPushQuery : StkInStockStkInNoticePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(
            serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// Only bills carrying this single type code are selected for this push.
        /// </summary>
        protected override List<string> QueryBillTypes => ["XSTHD"];

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult,
            bool isByLastPushTime)
        {
            // The base flag update always runs first, even when the push failed; the K3 write-back
            // below happens only on success.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // Only the first object's bill is written back, and First throws if the list is empty.
            var firstLocalObject = localObjects.First();

            //获取销售退货单数据
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "SAL_RETURNSTOCK",
                FieldKeys = new List<string>
                {
                    "FID",
                    "FBillNo",
                    "FEntity_FENTRYID AS FEntryID",
                    "FEntity_FSEQ AS FEntrySeq"
                },
                Filters = new List<QueryFilter>
                {
                    new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });
            
            // The bill is reloaded with its entries so that the update writes current column
            // values.
            var stkReceive = await Context.Queryable<StkInStock>()
                .Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkReceive).ExecuteCommandAsync();

            foreach (var entry in stkReceive.Entries)
            {
                // Entries match by sequence: a K3 row with FEntrySeq 2 fills the local entry whose
                // Seq is 2, and unmatched entries keep their previous EsEntryId.
                var m = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (m != null)
                {
                    entry.EsEntryId = m["FEntryID"]?.ToString() ?? "";
                }
            }

            // Entry changes are saved in their own update after all matches are applied.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
