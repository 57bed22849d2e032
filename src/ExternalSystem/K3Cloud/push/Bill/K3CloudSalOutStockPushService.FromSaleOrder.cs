/*
 * Pushes local sales outbound records into K3Cloud as outbound bills generated from sale orders,
 * then writes the created bill's ids back locally. The base push service calls GetPushQuery to get
 * a handle that limits local bills to the listed bill type. After each push, that handle's
 * UpdateFlag reads the new bill's entry rows and links them to local entries by sequence number.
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

[Injection(Named = "K3Cloud:SalOutStockFromSaleOrder")]
public class K3CloudSalOutStockPushService :
    K3CloudBasePushService<StkOutStockPushData>
{
    public K3CloudSalOutStockPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) :
        base(scopeFactory, serviceProvider)
    {
    }

    protected override string RuleId => "SaleOrder-OutStock";

    protected override string SourceFormId => "SAL_SaleOrder";

    protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    private class InnerPushQuery : StkOutStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        }

        protected override List<string> QueryBillTypes => new List<string>() { "XSCK" };

        /// <summary>
        /// The base class records the outcome first; the id write-back below happens only when the
        /// push succeeded.
        /// </summary>
        public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // The local bill is loaded by the first object's bill id, so the batch is treated as
            // one bill; First throws on an empty list.
            StkOutStockPushData firstLocalObject = localObjects.First();

            // Fetches the entry id and sequence of every row of the created bill, filtered by the
            // bill number K3Cloud returned.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "SAL_OUTSTOCK",
                FieldKeys = new List<string>()
                {
                    "FID",
                    "FBillNo",
                    "FEntity_FENTRYID AS FEntryID",
                    "FEntity_FSeq AS FEntrySeq",
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo, ""),
                },
            });

            var stkOutStock = await Context.Queryable<StkOutStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkOutStock.EsId = esSyncPushResult.TargetId;
            stkOutStock.EsBillNo = esSyncPushResult.TargetBillNo;
            // Header ids are stored before entries are matched.
            await Context.Updateable(stkOutStock).ExecuteCommandAsync();

            foreach (var entry in stkOutStock.Entries)
            {
                // Entries pair by position: a local entry with Seq 2 takes the id of the row whose
                // FEntrySeq is 2. A null sequence converts to 0.
                var billDic = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (billDic != null)
                {
                    // A null remote entry id is stored as an empty string; unmatched entries keep
                    // their old id.
                    entry.EsEntryId = billDic["FEntryID"]?.ToString() ?? "";
                }
            }
            await Context.Updateable(stkOutStock.Entries).ExecuteCommandAsync();
        }
    }
}
