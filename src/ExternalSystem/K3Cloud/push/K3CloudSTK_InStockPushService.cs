/*
 * Push service for local stock-in bills that uses rule PUR_ReceiveBill-STK_InStock from source
 * form PUR_ReceiveBill. The base push service obtains its handle from GetPushQuery. After a
 * successful push, the handle's UpdateFlag fetches the created K3Cloud STK_InStock bill by number
 * using the FInStockEntry field keys. It then writes the bill id and number onto the local
 * StkInStock and copies the entry ids onto the local entries with matching sequence numbers.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

[Injection(Named = "K3Cloud:STKInStock")]
public class K3CloudSTK_InStockPushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudSTK_InStockPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// Each call returns a new handle that uses the repository's database context.
    /// </summary>
    protected override BasePushHandle<StkInStockPushData> GetPushQuery() => new InnerPushQuery(ServiceProvider, Rep.Context);

    protected override string RuleId => "PUR_ReceiveBill-STK_InStock";
    protected override string SourceFormId => "PUR_ReceiveBill";
    protected override bool IsSumQtyToBeforePush => false;

    private class InnerPushQuery : StkInStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes => new List<string> { "CGRK" };

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update runs for both outcomes, and the K3Cloud write-back below runs only
            // after success.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // Only the bill of the first local object is reloaded and written back.
            var firstLocalObject = localObjects.First();
            // The FInStockEntry entry id and sequence are aliased to FEntryID and FEntrySeq, so
            // the matching loop reads the same keys as for other forms.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "STK_InStock",
                FieldKeys = new List<string> { "FID", "FBillNo", "FInStockEntry_FEntryID AS FEntryID", "FInStockEntry_FSEQ AS FEntrySeq" },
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
            // The header is persisted before the entry loop runs.
            await Context.Updateable(bill).ExecuteCommandAsync();

            foreach (var entry in bill.Entries)
            {
                // An entry with Seq 1 takes the FEntryID of the row whose FEntrySeq is 1, and an
                // entry without a matching row keeps its previous EsEntryId.
                var item = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (item != null)
                {
                    // A null FEntryID is saved as an empty string.
                    entry.EsEntryId = item["FEntryID"]?.ToString() ?? "";
                }
            }

            // Every entry is saved in a single call, whether or not it matched.
            await Context.Updateable(bill.Entries).ExecuteCommandAsync();
        }
    }
}
