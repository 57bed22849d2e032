/*
 * Pushes local stock adjustment bills of type "KCPY" to the external system and, after a
 * successful push, writes the returned identifiers back onto the local bill. The service's mapping
 * hook fills a key/value dictionary from one StkAdjustmentPushData. Its nested handle picks which
 * local bills are pushed. Once a result arrives, the handle queries form "STK_StockCountGain" by
 * the returned bill number and copies the remote id, bill number and per-entry ids onto the
 * StkAdjustment row and its entries. Database access goes through the repository's context.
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

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill
{
    /// <summary>
    /// The named registration lets callers resolve this service by the key
    /// "K3Cloud:StkStockCountGain" instead of by type.
    /// </summary>
    [Injection(Named = "K3Cloud:StkStockCountGain")]
    public class K3CloudStkStockCountGainPushService : K3CloudBasePushService<StkAdjustmentPushData>
    {
        public K3CloudStkStockCountGainPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// Each call builds a new handle over Rep.Context, so the write-back in UpdateFlag uses the
        /// service's own database context.
        /// </summary>
        protected override BasePushHandle<StkAdjustmentPushData> GetPushQuery()
        {
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "";

        protected override string SourceFormId => "";
        protected override bool IsSumQtyToBeforePush => false;
        protected override bool IsAutoAudit => false;

        /// <summary>
        /// The base mapping runs first, so any key assigned below replaces a value the base call
        /// wrote for the same key.
        /// </summary>
        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkAdjustmentPushData localObject, Dictionary<string, object> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);

            // The count entry is preferred, then the cycle record, then zero; with no count entry
            // and a cycle AcctQty of 12, the book quantity sent is 12, and with neither both
            // quantities are 0.
            decimal acctQty = localObject.StockCountEntry?.AcctQty ?? localObject.StockCycle?.AcctQty ?? 0;
            decimal countQty = localObject.StockCountEntry?.CountQty ?? localObject.StockCycle?.CountQty ?? 0;

            // The date sent is the local clock time at mapping, not a date stored on the bill.
            pushObject["FDate"] = DateTime.Now;
            pushObject["FPDSequenceID"] = localObject.BillId;
            pushObject["F_PBGK_KC7BillNo"] = localObject.Bill.BillNo;
            pushObject["FStockOrgId.FNumber"] = localObject.Bill_Warehouse.EsNumber;
            // Keys prefixed "[FBillEntry]." take their values from the local entry and its
            // material, area, location and owner; the unprefixed keys above come from the bill and
            // its warehouse.
            pushObject["[FBillEntry].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
            pushObject["[FBillEntry].FStockId.FNumber"] = localObject.Entry_WhArea.EsNumber;
            // This key carries the literal "{stockLoc}" segment and is filled from EsId, while the
            // other lookups use EsNumber.
            pushObject["[FBillEntry].FStockLocId.{stockLoc}.FNumber"] = localObject.Entry_WhLoc.EsId;
            pushObject["[FBillEntry].FAcctQty"] = acctQty;
            pushObject["[FBillEntry].FCountQty"] = countQty;
            pushObject["[FBillEntry].FLot.FNumber"] = localObject.Entry.BatchNo;
            pushObject["[FBillEntry].FProduceDate"] = localObject.Entry.ProduceDate;
            pushObject["[FBillEntry].FExpiryDate"] = localObject.Entry.ExpiryDate;
            pushObject["[FBillEntry].FOwnerid.FNumber"] = localObject.Entry_Owner.EsNumber;

            // default for object is null, so both source-link keys are present with null values,
            // overriding anything the base call set for them.
            pushObject["[FEntity]._SourceBillId_"] = default;
            pushObject["[FEntity]._SourceBillEntryId_"] = default;
        }

        private class InnerPushQuery : StkAdjustmentPushHandle
        {
            protected K3CloudInterface K3CloudInterface { get; }
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
                // Resolved once per handle and used only by UpdateFlag to read back the created
                // form.
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            protected override List<string> QueryBillTypes => new List<string>() { "KCPY" };

            public override async Task UpdateFlag(List<StkAdjustmentPushData> localObjects,
                EsSyncPushResult esSyncPushResult,
                bool isByLastPushTime)
            {
                // Base flag handling runs for every outcome; the id write-back below runs only on
                // success.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                if (!esSyncPushResult.IsSuccess)
                {
                    return;
                }

                // Only the first element's Bill.Id is used, so one local bill is updated; an empty
                // list makes First throw.
                var firstLocalObject = localObjects.First();
                // 查询返回的单据数据
                var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                {
                    FormId = "STK_StockCountGain",
                    FieldKeys = new List<string>()
                    {
                        "FID",
                        "FBillNo",
                        "FBillEntry_FEntryID AS FEntryID",
                        "FBillEntry_FSeq AS FEntrySeq"
                    },
                    Filters = new List<QueryFilter>()
                    {
                        new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo, "")
                    }
                });
                // The bill is reloaded with its entries, so the rows saved below come from the
                // database, not from the push data.
                var outOfStorageSingle = await Context.Queryable<StkAdjustment>()
                    .Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);

                outOfStorageSingle.EsId = esSyncPushResult.TargetId;
                outOfStorageSingle.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(outOfStorageSingle).ExecuteCommandAsync();
                // 更新单据体回传ID
                foreach (var entry in outOfStorageSingle.Entries)
                {
                    // A remote row with FEntrySeq 3 and FEntryID 10021 sets EsEntryId "10021" on
                    // the local entry whose Seq is 3; a non-numeric FEntrySeq makes
                    // Convert.ToInt32 throw.
                    var esBill = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (esBill != null)
                    {
                        // A null FEntryID is stored as an empty string; entries with no matching
                        // row keep their previous EsEntryId.
                        entry.EsEntryId = esBill["FEntryID"]?.ToString() ?? "";
                    }
                }

                // Every reloaded entry is saved in one batch, including those left unchanged.
                await Context.Updateable(outOfStorageSingle.Entries).ExecuteCommandAsync();
            }
        }
    }
}
