/*
 * Pushes local transfer data to K3Cloud as a PUR_MRAPP bill, converted from PUR_PurchaseOrder by
 * the rule PUR_PurchaseOrder-PUR_MRAPP, then records the result locally. The service fills the
 * entry fields after the base mapping has run. After a successful push, the nested handle reads
 * the created bill back by its number and matches its entries to the local ProjPurMrapp entries by
 * sequence. It then stores each matched entry id and adds the entry quantity to a barcode row's
 * pushed quantity.
 */
using System;
using Furion.DependencyInjection;
using Admin.NET.Core;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill
{
    [Injection(Named = "K3Cloud:PurMrapp")]
    public class K3CloudPurChaseOrderPurMrappPurhService : K3CloudBasePushService<StkTransferPushData>
    {

        public K3CloudPurChaseOrderPurMrappPurhService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkTransferPushData> GetPushQuery()
        {
            // Passing Rep.Context lets the handle's queries and updates use the base service's
            // database context.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override bool IsAutoAudit => false;
        protected override string RuleId => "PUR_PurchaseOrder-PUR_MRAPP";
        protected override string SourceFormId => "PUR_PurchaseOrder";
        protected override bool IsSumQtyToBeforePush => false;

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkTransferPushData localObject,
            Dictionary<string, object> pushObject)
        {
            // The base mapping runs first, so the keys set below replace any values it gave them.
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);

            // The document date is the moment of the push, not a date taken from the local data.
            pushObject["FDate"] = DateTime.Now;

            pushObject["[FEntity].FMATERIALID.FNumber"] = localObject.Entry_Material.EsNumber;
            pushObject["[FEntity].FSTOCKID.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
            // Unlike the material and warehouse, which use FNumber from EsNumber, the stock
            // location is filled from EsId.
            pushObject["[FEntity].FSTOCKLOCID.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;

            pushObject["[FEntity].FMRAPPQTY"] = localObject.Entry.Qty;
            pushObject["[FEntity].FLot.FNumber"] = localObject.Entry.BatchNo;
            // These pass the source bill id and source entry id to the conversion rule.
            pushObject["[FEntity]._SourceBillId_"] = localObject.Entry.SrcBillId;
            pushObject["[FEntity]._SourceBillEntryId_"] = localObject.Entry.SrcBillEntryId;

        }

        private class InnerPushQuery : StkPurRappPushHandle
        {
            protected K3CloudInterface K3CloudInterface { get; }

            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            public override async Task UpdateFlag(List<StkTransferPushData> localObjects,
                EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                // The base flags are updated on both success and failure, but the target bill is
                // only read back on success.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

                if (esSyncPushResult.IsSuccess)
                { 
                    // Only the first object's Bill.Id is used, so the whole list is handled as one
                    // local bill; an empty list throws here.
                    var firstLocalObject = localObjects.First();

                    // The AS aliases make the entry id and sequence readable from each result row
                    // as FEntryID and FEntrySeq.
                    var ksQueryParam = new QueryBillParam(){FormId = "PUR_MRAPP", FieldKeys = new List<string>(){"FID","FBillNo", "FEntity_FEntryID  AS FEntryID", "FEntity_FSeq AS FEntrySeq" }, Filters = new List<QueryFilter>(){new QueryFilter("FBillNo", QueryType.Equals,esSyncPushResult.TargetBillNo)}};
                    var queryResult =  await K3CloudInterface.GetK3CloudClient().QueryBillData(ksQueryParam);

                    var projPurMrapp = await Context.Queryable<ProjPurMrapp>().Includes(u=>u.Entries).FirstAsync(u=>u.Id == firstLocalObject.Bill.Id);

                    projPurMrapp.EsId = esSyncPushResult.TargetId;
                    projPurMrapp.EsBillNo = esSyncPushResult.TargetBillNo;

                    await Context.Updateable(projPurMrapp).ExecuteCommandAsync();

                    foreach (var entry in projPurMrapp.Entries)
                    {
                        // Entries are matched by sequence; a local entry with no matching row
                        // keeps its previous EsEntryId.
                        var queryEntry = queryResult.FirstOrDefault(u =>
                            Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                        if (queryEntry == null)
                        {
                            continue;
                        }

                        entry.EsEntryId = queryEntry["FEntryID"]?.ToString() ?? "";

                        // Picks the barcode row whose remaining quantity covers the entry,
                        // choosing the smallest remainder first. With remainders of 5 and 12 and
                        // an entry quantity of 4, the row with 5 is chosen.
                        var barcode = Context.Queryable<StkTransferBarcodeEntry>().Where(f =>
                        f.Id == projPurMrapp.StkTransferId
                        && f.MaterialId == entry.MaterialId
                        && f.BatchNo == entry.BatchNo
                        && (f.Qty - f.PushQty) >= (decimal?)entry.Qty).OrderBy(o => o.Qty - o.PushQty).First();
                        
                        if (barcode !=null)
                        { 
                            barcode.PushQty +=  entry.Qty;
                            // For example, with Qty 10 and PushQty 6, an entry of 4 makes PushQty
                            // 10; the remainder is 0, so the row is flagged as pushed.
                            if ((barcode.Qty - barcode.PushQty) <= 0)
                            {
                                barcode.IsPush = true;
                            }
                            await Context.Updateable(barcode).ExecuteCommandAsync();
                        }
                    }

                    // All entries are saved in one update after the loop, which keeps the
                    // EsEntryId values set above.
                    await Context.Updateable(projPurMrapp.Entries).ExecuteCommandAsync();
                }
            }


        }
    }
}
