/*
 * Pushes local StkOutStock bills of bill type CGTLCK to K3Cloud, using rule STK_InStock-PUR_MRB
 * and source form STK_InStock, and writes the created bill's K3Cloud identifiers back. The base
 * service gets its query handle from GetPushQuery. After a push, the handle's UpdateFlag runs the
 * base bookkeeping first. Only on success does it read the new PUR_MRB bill's entries and copy the
 * bill id, bill number and per-entry ids onto the local bill and its entries.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;
[Injection(Named = "K3Cloud:StkInStockPurMrb")]
public class K3CloudStkInStockPurMrbPushService : K3CloudBasePushService<StkOutStockPushData>
{
    public K3CloudStkInStockPurMrbPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }
    
    protected override string RuleId => "STK_InStock-PUR_MRB";
    
    protected override string SourceFormId => "STK_InStock";


    /// <summary>
    /// A new handle is built on each call and given the repository's SqlSugar context, so its reads
    /// and updates go through that context.
    /// </summary>
    protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    private class InnerPushQuery : StkOutStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider,
            context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        }

        protected override List<string> QueryBillTypes => ["CGTLCK"];

        public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult,
            bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // Every pushed object is taken to belong to one local bill, which the first one's
            // Bill.Id locates; an empty list makes First throw.
            var firstLocalObject = localObjects.First();

            var client = K3CloudInterface.GetK3CloudClient();
            // Filtering on the target bill number alone returns one row per PUR_MRB entry, with
            // its entry id and sequence aliased to FEntryID and FEntrySeq.
            var billList = await client.QueryBillData(new QueryBillParam
            {
                FormId = "PUR_MRB",
                FieldKeys = ["FID", "FBillNo", "FPURMRBENTRY_FEntryID AS FEntryID", "FPURMRBENTRY_FSEQ AS FEntrySeq"],
                Filters =
                [
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                ]
            });

            var bill = (await Context.Queryable<StkOutStock>()
                .Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id))!;

            bill.EsId = esSyncPushResult.TargetId;
            bill.EsBillNo = esSyncPushResult.TargetBillNo;

            await Context.Updateable(bill).ExecuteCommandAsync();

            // Entries are paired by sequence: a local entry with Seq 2 takes the FEntryID of the
            // row whose FEntrySeq converts to 2. Unmatched entries keep their current EsEntryId,
            // and a null FEntryID is stored as an empty string.
            foreach (var entry in bill.Entries)
            {
                var billData = billList
                    .FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);

                if (billData != null)
                {
                    entry.EsEntryId = billData["FEntryID"]?.ToString() ?? "";
                }
            }

            await Context.Updateable(bill.Entries).ExecuteCommandAsync();
        }
    }
}
