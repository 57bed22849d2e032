/*
 * Pushes local sales return inbound records into K3Cloud as return bills generated from outbound
 * bills, then records the created bill's ids on the local records. GetPushQuery supplies a handle
 * that restricts local bills to the listed type. After a push, its UpdateFlag queries the new
 * return bill by number and copies header ids and per-row entry ids onto the local inbound bill,
 * pairing entries by sequence.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

[Injection(Named = "K3Cloud:SalReturnStock")]
public class K3CloudSalReturnStockPushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudSalReturnStockPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) :
        base(scopeFactory, serviceProvider)
    {
    }

    protected override string RuleId => "OutStock-SalReturnStock";

    protected override string SourceFormId => "SAL_OUTSTOCK";

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    private class InnerPushQuery : StkInStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        }

        protected override List<string> QueryBillTypes => new List<string>() { "XSTHRK" };
        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update always runs; the steps after it are skipped when the push did not
            // succeed.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // Only the first object's bill id is read, so all objects are treated as entries of
            // one bill; an empty list makes First throw.
            StkInStockPushData firstLocalObject = localObjects.First();
            var client = K3CloudInterface.GetK3CloudClient();
            // Reads back the created bill's rows with their entry ids and sequences, selected by
            // the returned bill number.
            List<Dictionary<string, object>> billList = await client.QueryBillData(new QueryBillParam()
            {
                FormId = "SAL_RETURNSTOCK",
                FieldKeys = new List<string>()
                {
                    "FID",
                    "FBillNo",
                    "FEntity_FENTRYID AS FEntryID",
                    "FEntity_FSEQ AS FEntrySeq",
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo, ""),
                },
            });

            var stkInStock = await Context.Queryable<StkInStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkInStock.EsId = esSyncPushResult.TargetId;
            stkInStock.EsBillNo = esSyncPushResult.TargetBillNo;
            // The header is saved on its own before entries are matched.
            await Context.Updateable(stkInStock).ExecuteCommandAsync();

            foreach (var entry in stkInStock.Entries)
            {
                // Matching is by sequence only: local Seq 3 takes the row with FEntrySeq 3. A null
                // sequence converts to 0, and the first matching row wins.
                var billDic = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (billDic != null)
                {
                    entry.EsEntryId = billDic["FEntryID"]?.ToString() ?? "";
                }
            }
            // All entries are saved, including those left unmatched with their earlier EsEntryId.
            await Context.Updateable(stkInStock.Entries).ExecuteCommandAsync();
        }
    }
}
