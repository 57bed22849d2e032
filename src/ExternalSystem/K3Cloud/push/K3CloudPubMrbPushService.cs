/*
 * Pushes local outbound-stock records of bill type "CGTLD" to K3Cloud under a named injection key.
 * After a successful push, it writes the target bill's id, number and per-entry ids back to the
 * local records. The service supplies a nested query handle. That handle's UpdateFlag runs the
 * base flag update, then queries the pushed "PUR_MRB" bill and matches its entries to local
 * entries by sequence number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

[Injection(Named = "K3Cloud:PubMrb")]
public class K3CloudPubMrbPushService : K3CloudBasePushService<StkOutStockPushData>
{
    public K3CloudPubMrbPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting,
        StkOutStockPushData localObject, Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
        // Runs after the base mapping, so this fixed stock status number replaces any value the
        // base set for this key on every pushed object.
        pushObject["[FPURMRBENTRY].FStockStatusId.FNumber"] = "KCZT01_SYS";
    }

    private class InnerPushQuery : StkOutStockSourceCGTLPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context
        )
            : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes => new List<string> { "CGTLD" };

        public async override Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult,
            bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // A failed push gets only the base flag update and no write-back of target ids.
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // The write-back loads only the first object's bill; First throws if localObjects is
            // empty.
            var firstLocalObject = localObjects.First();

            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "PUR_MRB",
                FieldKeys = new List<string> { "FID", "FBillNo", "FPURMRBENTRY_FEntryID AS FEntryID", "FPURMRBENTRY_FSEQ AS FEntrySeq" },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });

            var stkReceive = await Context.Queryable<StkOutStock>().Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);

            // The header ids come from the push result rather than from the queried billList.
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;

            await Context.Updateable(stkReceive).ExecuteCommandAsync();

            foreach (StkOutStockEntry entry in stkReceive.Entries)
            {
                // A local entry with Seq 2 takes the FEntryID of the returned row whose FEntrySeq
                // converts to 2. An entry with no matching row keeps its current EsEntryId.
                var r = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (r != null)
                {
                    // A null FEntryID is stored as an empty string.
                    entry.EsEntryId = r["FEntryID"]?.ToString() ?? "";
                }
            }

            await Context.Updateable<StkOutStockEntry>(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
