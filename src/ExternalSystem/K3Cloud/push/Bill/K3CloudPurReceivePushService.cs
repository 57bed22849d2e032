/*
 * Pushes local purchase receipts into K3Cloud as receive bills generated from purchase orders,
 * then writes the new bill's ids back onto the local records. The base push service drives the run
 * and gets its data handle from GetPushQuery. AfterSetPushObject adjusts each row's received
 * quantity before it is sent, and UpdateFlag runs after the push to copy the target header and
 * entry ids onto the local receipt. Both steps pick the quantity the same way, so the value sent
 * is the value later matched.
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

[Injection(Named = "K3Cloud:PurReceiveBill")]
public class K3CloudPurReceivePushService :
    K3CloudBasePushService<StkReceivePushData>
{
    public K3CloudPurReceivePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) :
        base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkReceivePushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "PUR_PurchaseOrder-PUR_ReceiveBill";

    protected override string SourceFormId => "PUR_PurchaseOrder";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkReceivePushData localObject, Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // Uses the auxiliary quantity when the material has a non-zero auxiliary unit, otherwise
        // the base quantity. For example, AuxUnitId 3 with AuxQty 10 and Qty 120 sends 10, while
        // AuxUnitId null or 0 sends 120.
        var qty = localObject.Entry_Material.AuxUnitId != null && localObject.Entry_Material.AuxUnitId != 0
                ? localObject.Entry.AuxQty
                : localObject.Entry.Qty;
        // Sets the detail entity's actual received quantity, replacing any value the base step
        // wrote under this key.
        pushObject["[FDetailEntity].FActReceiveQty"] = qty;
    }

    private class InnerPushQuery : StkReceivePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        }

        protected override List<string> QueryBillTypes => new List<string>() { "CGSHD" };

        /// <summary>
        /// Base bookkeeping runs first; only a successful push goes on to read back the created
        /// receive bill and link its ids to the local receipt.
        /// </summary>
        public override async Task UpdateFlag(List<StkReceivePushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // The first object's bill id selects the local receipt, so the batch is treated as
            // rows of one bill; First throws if the list is empty.
            StkReceivePushData firstLocalObject = localObjects.First();
            var client = K3CloudInterface.GetK3CloudClient();
            QueryBillParam queryBillParam = new QueryBillParam()
            {
                FormId = "PUR_ReceiveBill",
                FieldKeys = new List<string>()
                {
                    "FID",
                    "FBillNo",
                    "FDetailEntity_FEntryID AS FEntryID",
                    "FDetailEntity_FSEQ AS FEntrySeq",
                    "FMaterialId.FNumber AS FMaterialIdNumber",
                    "FLot.FNumber AS FLot_TEXT",
                    "FActReceiveQty",
                    "FStockID.FNumber AS FStockIDNumber",
                    "FStockLocId",
                    "FDetailEntity_Link_FSId AS FSourceBillEntryId",
                    "FDetailEntity_Link_FSBillId AS FSourceBillId",
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo, ""),
                },
            };

            List<Dictionary<string, object>> billList = await client.QueryBillData(queryBillParam);

            var stkReceive = await Context.Queryable<StkReceive>()
                .IncludeNavCol().FirstAsync(u => u.Id == firstLocalObject.Bill.Id);

            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            // Header ids are saved before entry matching starts, so they persist even if matching
            // later throws.
            await Context.Updateable(stkReceive).ExecuteCommandAsync();
            foreach (var entry in stkReceive.Entries)
            {
                var qty = entry.Material.AuxUnitId != null && entry.Material.AuxUnitId != 0
                    ? entry.AuxQty
                    : entry.Qty;
                // First throws InvalidOperationException when no pushed object has an in-notice
                // entry whose id equals this entry's source entry id.
                var inNoticeEntry = localObjects.First(u => u.InNoticeEntry.EntryId == entry.SrcBillEntryId).InNoticeEntry;
                // A row matches when material number, lot (null counts as empty), received
                // quantity and linked source entry id all agree. A null quantity converts to 0,
                // and the first matching row wins.
                var billDic = billList.FirstOrDefault(u => (u["FMaterialIdNumber"]?.ToString() ?? "") == entry.Material.EsNumber
                && (u["FLot_TEXT"]?.ToString() ?? "") == (entry.BatchNo ?? "")
                && Convert.ToDecimal(u["FActReceiveQty"]) == qty
                && (u["FSourceBillEntryId"]?.ToString() ?? "") == inNoticeEntry.EsEntryId);
                // Entries with no matching row keep their previous EsEntryId, but every entry is
                // still written below.
                if (billDic != null)
                {
                    entry.EsEntryId = billDic["FEntryID"]?.ToString() ?? "";
                }
            }

            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
}
