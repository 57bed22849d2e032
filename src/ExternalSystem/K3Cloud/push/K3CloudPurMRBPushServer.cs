/*
 * Pushes local stock-out bills to K3Cloud as PUR_MRB documents, converted from source form
 * PUR_MRAPP by rule PUR_MRAPP-PUR_MRB, and leaves them unaudited. The base service takes its query
 * handle from GetPushQuery. AfterSetPushObject adds header and FPURMRBENTRY grid fields to each
 * push object. Once a push succeeds, the inner handle's UpdateFlag reads the created bill's
 * entries back by bill number. It records the target id and bill number on the local StkOutStock
 * and each entry's K3Cloud id, matched by sequence.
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
    /// Named registration key for resolving this push service among the other K3Cloud push
    /// services.
    /// </summary>
    [Injection(Named = "K3Cloud:PurMRB")]
    public class K3CloudPurMRBPushServer : K3CloudBasePushService<StkOutStockPushData>
    {
        public K3CloudPurMRBPushServer(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
        {
            // Passing Rep.Context keeps the handle's queries and updates on the service's database
            // context.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "PUR_MRAPP-PUR_MRB";

        protected override string SourceFormId => "PUR_MRAPP";

        protected override bool IsSumQtyToBeforePush => false;

        /// <summary>
        /// 是否审核
        /// </summary>
        protected override bool IsAutoAudit => false;

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkOutStockPushData localObject, Dictionary<string, object> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);
            // The document date is the push time, not a value from the local bill.
            pushObject["FDate"] = DateTime.Now;
            pushObject["FMRREASON.FNumber"] = "";
            // The [FPURMRBENTRY] prefix targets the entry grid of the return bill.
            pushObject["[FPURMRBENTRY].FMATERIALID.FNumber"] = localObject.Entry_Material.EsNumber;
            pushObject["[FPURMRBENTRY].FSTOCKID.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
            // The stock location goes out as its EsId under a key containing the {stockLoc}
            // segment, while the warehouse uses its number.
            pushObject["[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
            // The line quantity goes to FRMREALQTY, the real return quantity field, rather than a
            // must-quantity field.
            pushObject["[FPURMRBENTRY].FRMREALQTY"] = localObject.Entry.Qty;
            pushObject["[FPURMRBENTRY].FLot.FNumber"] = localObject.Entry.BatchNo;
            pushObject["[FPURMRBENTRY].FProduceDate"] = localObject.Entry.ProduceDate;
            pushObject["[FPURMRBENTRY].FEXPIRYDATE"] = localObject.Entry.ExpiryDate;
            // When the row has no out-notice, both source-link fields are null.
            pushObject["[FPURMRBENTRY]._SourceBillId_"] = localObject.OutNotice?.EsId;
            pushObject["[FPURMRBENTRY]._SourceBillEntryId_"] = localObject.OutNoticeEntry?.EsEntryId;
        }

        class InnerPushQuery : StkOutStockPushHandle
        {
            protected K3CloudInterface K3CloudInterface { get; }

            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context)
                : base(serviceProvider, context)
            {
                // If K3CloudInterface is not registered this stays null and fails only when
                // UpdateFlag calls it.
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            /// <summary>
            /// Only the single bill type code CGTLCK is queried for this push.
            /// </summary>
            protected override List<string> QueryBillTypes => new() { "CGTLCK" };

            public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                // A failed push leaves the local bill without K3Cloud ids; only the base flag is
                // written.
                if (!esSyncPushResult.IsSuccess)
                {
                    return;
                }

                // First throws on an empty list, and the bill id is taken from the first row
                // alone, so all rows must share one bill.
                var firstLocalObject = localObjects.First();
                // Line id and sequence come from the FPURMRBENTRY grid.
                var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                {
                    FormId = "PUR_MRB",
                    FieldKeys = new List<string> { "FID", "FBillNo", "FPURMRBENTRY_FEntryID AS FEntryID", "FPURMRBENTRY_FSEQ AS FEntrySeq" },
                    Filters = new List<QueryFilter> { new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo, "") },
                });
                // The local bill is reloaded with its entries so the ids are written to the stored
                // rows.
                var stkOutStock = await Context.Queryable<StkOutStock>().Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                stkOutStock.EsId = esSyncPushResult.TargetId;
                stkOutStock.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(stkOutStock).ExecuteCommandAsync();
                foreach (var entry in stkOutStock.Entries)
                {
                    // An entry with Seq 2 gets the FEntryID of the returned row whose FEntrySeq is
                    // 2. Unmatched entries keep their old value.
                    var billInfo = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (billInfo != null)
                    {
                        // A missing FEntryID becomes an empty string rather than null.
                        entry.EsEntryId = billInfo["FEntryID"]?.ToString() ?? "";
                    }
                }
                // Entries are updated together in one batch after the header is saved.
                await Context.Updateable(stkOutStock.Entries).ExecuteCommandAsync();
            }
        }
    }
}
