/*
 * Push service for local stock-in bills that uses rule PRD_MORPT2INSTOCK from source form
 * PRD_MORPT. GetPushQuery supplies the base push service with a handle limited to one bill type
 * code. When a push succeeds, that handle's UpdateFlag looks up the created K3Cloud PRD_INSTOCK
 * bill by number. It stores the bill's id and number on the local StkInStock and copies entry ids
 * onto local entries whose Seq matches the K3Cloud entry sequence.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

/// <summary>
/// K3Cloud PRDMORPT2INSTOCK 推送服务
/// </summary>
[Injection(Named = "K3Cloud:PRDMORPT2INSTOCK")]
public class K3CloudPrdMorpt2InstockPushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudPrdMorpt2InstockPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// A new handle is created per call, sharing the repository's database context.
    /// </summary>
    protected override BasePushHandle<StkInStockPushData> GetPushQuery() =>
        new InnerPushQuery(ServiceProvider, Rep.Context);

    protected override string RuleId => "PRD_MORPT2INSTOCK";
    protected override string SourceFormId => "PRD_MORPT";
    protected override bool IsSumQtyToBeforePush => false;

    private class InnerPushQuery : StkInStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes => new List<string> { "SCRHBKD" };

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update always runs first, and a failed push stops here with no K3Cloud
            // lookup.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // Only the first local object's bill is used, both for reloading and for the update.
            var firstLocalObject = localObjects.First();
            // Returns one row per bill entry, with the entry id and sequence aliased to FEntryID
            // and FEntrySeq for the matching below.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "PRD_INSTOCK",
                FieldKeys = new List<string> { "FID", "FBillNo", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq" },
                Filters = new List<QueryFilter>
                {
                    new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });

            var bill = await Context.Queryable<StkInStock>()
                .Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            bill.EsId = esSyncPushResult.TargetId;
            bill.EsBillNo = esSyncPushResult.TargetBillNo;
            // The header fields are saved before any entry is touched.
            await Context.Updateable(bill).ExecuteCommandAsync();

            foreach (var entry in bill.Entries)
            {
                // For example, a local entry with Seq 3 takes FEntryID from the row whose
                // FEntrySeq converts to 3; an entry with no such row keeps its EsEntryId.
                var item = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (item != null)
                {
                    // A missing FEntryID value becomes an empty string.
                    entry.EsEntryId = item["FEntryID"]?.ToString() ?? "";
                }
            }

            // The entry list is saved in one call, unmatched entries included.
            await Context.Updateable(bill.Entries).ExecuteCommandAsync();
        }
    }
}
