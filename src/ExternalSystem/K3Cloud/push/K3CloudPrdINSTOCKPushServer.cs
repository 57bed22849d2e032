/*
 * Pushes local stock-in bills to K3Cloud as PRD_INSTOCK documents, using conversion rule
 * PRD_MO2INSTOCK from source form PRD_MO. The base push service gets its query handle from
 * GetPushQuery and builds one push object per local row, which AfterSetPushObject fills with
 * header and entry fields. After a push, the inner handle's UpdateFlag first runs the base
 * flagging. On success it then reads the created bill's entries back from K3Cloud. It stores the
 * target id, bill number and per-entry ids on the local StkInStock, matching entries by sequence.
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
using NewLife.Log;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push
{
    /// <summary>
    /// The name is the key under which this push service is registered, so callers resolve it by
    /// that name.
    /// </summary>
    [Injection(Named = "K3Cloud:PrdINSTOCK")]
    public class K3CloudPrdINSTOCKPushServer : K3CloudBasePushService<StkInStockPushData>
    {
        public K3CloudPrdINSTOCKPushServer(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkInStockPushData> GetPushQuery()
        {
            // The handle gets the repository's own database context, so its reads and flag updates
            // go through that same context.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "PRD_MO2INSTOCK";

        protected override string SourceFormId => "PRD_MO";

        protected override bool IsSumQtyToBeforePush => false;

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject, Dictionary<string, object> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);
            // FDate is the moment of the push, not a date taken from the local bill.
            pushObject["FDate"] = DateTime.Now;
            // Keys prefixed with [FEntity] address fields of the target bill's entry grid.
            pushObject["[FEntity].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
            pushObject["[FEntity].FStockId.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
            // Unlike warehouse and material, the stock location is sent by its EsId under a key
            // that carries the {stockLoc} segment.
            pushObject["[FEntity].FStockLocId.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
            pushObject["[FEntity].FMustQty"] = localObject.Entry.Qty;
            pushObject["[FEntity].FLot.FNumber"] = localObject.Entry.BatchNo;
            pushObject["[FEntity].FProduceDate"] = localObject.Entry.ProduceDate;
            pushObject["[FEntity].FExpiryDate"] = localObject.Entry.ExpiryDate;
            // With no linked in-notice, both source-link fields are sent as null.
            pushObject["[FEntity]._SourceBillId_"] = localObject.InNotice?.EsId;
            pushObject["[FEntity]._SourceBillEntryId_"] = localObject.InNoticeEntry?.EsEntryId;
        }

        class InnerPushQuery : StkInStockPushHandle
        {
            protected K3CloudInterface K3CloudInterface { get; }

            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context)
                : base(serviceProvider, context)
            {
                // GetService returns null when K3CloudInterface is not registered, and the null
                // would only surface in UpdateFlag.
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            /// <summary>
            /// The base handle's query uses these three bill type codes.
            /// </summary>
            protected override List<string> QueryBillTypes => new() { "SCRKTZD", "WWCGSH", "SCRK" };

            public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                // On a failed push only the base flagging happens; no K3Cloud ids are written
                // back.
                if (!esSyncPushResult.IsSuccess)
                {
                    return;
                }

                // First throws on an empty list; every row is taken to belong to the same bill as
                // the first.
                var firstLocalObject = localObjects.First();
                // The query returns one row per entry of the created bill, with entry id and
                // sequence aliased to FEntryID and FEntrySeq for the match below.
                var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                {
                    FormId = "PRD_INSTOCK",
                    FieldKeys = new List<string> { "FID", "FBillNo", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq" },
                    Filters = new List<QueryFilter> { new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo, "") },
                });
                var stkInStock = await Context.Queryable<StkInStock>().Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // The header keeps the K3Cloud id and number, so later pushes can reference this
                // bill.
                stkInStock.EsId = esSyncPushResult.TargetId;
                stkInStock.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(stkInStock).ExecuteCommandAsync();
                foreach (var entry in stkInStock.Entries)
                {
                    // An entry with Seq 3 takes its id from the row whose FEntrySeq converts to 3.
                    // Entries with no matching row keep their previous EsEntryId.
                    var billInfo = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (billInfo != null)
                    {
                        // A null FEntryID is stored as an empty string.
                        entry.EsEntryId = billInfo["FEntryID"]?.ToString() ?? "";
                    }
                }
                // The entries are saved in one batch after the header update.
                await Context.Updateable(stkInStock.Entries).ExecuteCommandAsync();
            }
        }
    }
}
