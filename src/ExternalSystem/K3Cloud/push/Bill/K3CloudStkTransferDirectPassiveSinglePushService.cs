/*
 * Pushes local stock transfer bills to the external system and writes the returned identifiers
 * back after a successful push. The mapping hook fills header keys and chooses a bill type value
 * from the local bill type. It adds type-specific bill number fields and links each entry to its
 * out-notice source when one exists. The nested handle limits which local bill types are pushed.
 * On success, it queries form "STK_TransferDirect" by the returned bill number and copies the
 * remote id, bill number and per-entry ids onto the StkTransfer row and its entries.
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
    /// The name "K3Cloud:StkTransferDirectPassiveSingle" is the key this service is resolved by.
    /// </summary>
    [Injection(Named = "K3Cloud:StkTransferDirectPassiveSingle")]
    public class K3CloudStkTransferDirectPassiveSinglePushService : K3CloudBasePushService<StkTransferPushData>
    {
        public K3CloudStkTransferDirectPassiveSinglePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// A new handle is built per call on Rep.Context, so UpdateFlag's database work shares the
        /// service's context.
        /// </summary>
        protected override BasePushHandle<StkTransferPushData> GetPushQuery()
        {
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "";

        protected override string SourceFormId => "";
        protected override bool IsSumQtyToBeforePush => false;

        /// <summary>
        /// The base mapping runs first; every key set below overrides a base value for the same
        /// key.
        /// </summary>
        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkTransferPushData localObject, Dictionary<string, object> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);

            // The date is taken from the local clock when mapping runs.
            pushObject["FDate"] = DateTime.Now;
            // The creator's name from the local bill fills the user field.
            pushObject["F_PBGK_PdaUser"] = localObject.Bill.CreateUserName;
            pushObject["FStockOutOrgId.FNumber"] = localObject.Bill_Warehouse.EsNumber;

            // Only "SCRKDBD" bills set F_PBHR_KC7PrdInStkNo and only "ZJDBD" bills set
            // F_PBGK_kc7BillNo; other types set neither key here, and the switch below still runs
            // for these two.
            if (localObject.Bill.BillType == "SCRKDBD")
            {
                pushObject["F_PBHR_KC7PrdInStkNo"] = localObject.Bill.BillNo;
            }

            if (localObject.Bill.BillType == "ZJDBD")
            {
                pushObject["F_PBGK_kc7BillNo"] = localObject.Bill.BillNo;
            }

            // "CJLLSQDBD" and "SCYLQDDBD" share "ZJDB01_SYS". Any unlisted type falls to
            // "ZJDB08_SYS", so a "ZJDBD" bill sends its bill number plus "ZJDB08_SYS", and
            // "SCRKDBD" sends its bill number with "ZJDB07_SYS".
            switch (localObject.Bill.BillType)
            {
                case "CJLLSQDBD":
                    pushObject["FBillTypeID.FNumber"] = "ZJDB01_SYS";
                    break;
                case "SCYLQDDBD":
                    pushObject["FBillTypeID.FNumber"] = "ZJDB01_SYS";
                    break;
                case "SCRKDBD":
                    pushObject["FBillTypeID.FNumber"] = "ZJDB07_SYS";
                    break;
                case "WWYLQDDBD":
                    pushObject["FBillTypeID.FNumber"] = "ZJDB10_SYS";
                    break;
                case "SCTLDBD":
                    pushObject["FBillTypeID.FNumber"] = "ZJDB09_SYS";
                    break;
                default:
                    pushObject["FBillTypeID.FNumber"] = "ZJDB08_SYS";
                    break;
            }

            // These entry keys come from the local entry and its material, source and destination
            // areas and locations.
            pushObject["[FBillEntry].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
            pushObject["[FBillEntry].FSrcStockId.FNumber"] = localObject.Entry_SrcWhArea.EsNumber;
            // Both location keys use EsId and carry the literal "{stockLoc}" segment, while areas
            // and material use EsNumber.
            pushObject["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = localObject.Entry_SrcWhLoc.EsId;
            pushObject["[FBillEntry].FDestStockId.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
            pushObject["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
            pushObject["[FBillEntry].FQty"] = localObject.Entry.Qty;
            pushObject["[FBillEntry].FLot.FNumber"] = localObject.Entry.BatchNo;
            // The local sequence number goes with each entry; UpdateFlag later pairs remote rows
            // to local entries by sequence.
            pushObject["[FBillEntry].F_PBGK_kc7Seq"] = localObject.Entry.Seq;
            pushObject["[FBillEntry].FProduceDate"] = localObject.Entry.ProduceDate;
            pushObject["[FBillEntry].FExpiryDate"] = localObject.Entry.ExpiryDate;

            // Without an out-notice or notice entry the matching key is null and the entry has no
            // source link; with them, the notice's EsId and the notice entry's EsEntryId are sent.
            pushObject["[FBillEntry]._SourceBillId_"] = localObject.OutNotice?.EsId;
            pushObject["[FBillEntry]._SourceBillEntryId_"] = localObject.OutNoticeEntry?.EsEntryId;
        }

        private class InnerPushQuery : StkTransferPushHandle
        {
            protected K3CloudInterface K3CloudInterface { get; }
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
                // Resolved once per handle; used only to read back the created transfer after a
                // successful push.
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            /// <summary>
            /// A local bill is picked for this push only if its type is in this list; a new list is
            /// built on each access.
            /// </summary>
            protected override List<string> QueryBillTypes => new List<string>()
            {
                "CJLLSQDBD", "WWCGSH", "CGSH", "SCRKDBD", "CJLLSQ", "ZJDBD", "FHTZDDBD", "WYDBD", "WYTLDBD", "SCTLDBD",
            };

            public override async Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                // Base flag handling runs for both outcomes, and the write-back below needs a
                // successful result.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                if (!esSyncPushResult.IsSuccess)
                {
                    return;
                }

                // Only the first element's Bill.Id is used, so a single local transfer is updated;
                // First throws on an empty list.
                var firstLocalObject = localObjects.First();
                // 查询返回的单据数据
                var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                {
                    FormId = "STK_TransferDirect",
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
                // The transfer and its entries are reloaded from the database so the saved rows
                // are current.
                var outOfStorageSingle = await Context.Queryable<StkTransfer>()
                    .Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);

                // Remote id and bill number are stored on the header and saved before any entry is
                // matched.
                outOfStorageSingle.EsId = esSyncPushResult.TargetId;
                outOfStorageSingle.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(outOfStorageSingle).ExecuteCommandAsync();
                // 更新单据体回传ID
                foreach (var entry in outOfStorageSingle.Entries)
                {
                    // A remote row with FEntrySeq 2 and FEntryID 8803 gives the local entry whose
                    // Seq is 2 an EsEntryId of "8803"; a non-numeric FEntrySeq makes
                    // Convert.ToInt32 throw.
                    var esBill = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (esBill != null)
                    {
                        // A null FEntryID becomes an empty string; entries without a matching row
                        // keep their earlier EsEntryId.
                        entry.EsEntryId = esBill["FEntryID"]?.ToString() ?? "";
                    }
                }

                // Saves every reloaded entry in one batch, including those no row matched.
                await Context.Updateable(outOfStorageSingle.Entries).ExecuteCommandAsync();
            }
        }
    }
}
