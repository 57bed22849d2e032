/*
 * Pushes local stock transfers of four bill types to K3Cloud as direct transfer bills, without a
 * conversion rule or source form. AfterSetPushObject adds a fixed stock-out organisation, the bill
 * type, the local bill number and the entry fields on top of the base push object. After a
 * successful push, the nested handle looks up the created bill by number. It then stores the
 * K3Cloud bill id and bill number on the local transfer, and stores each entry id on the local
 * entry with the same sequence.
 */
using Furion;
using Kingdee.CDP.WebApi.SDK;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 金蝶云_拣货单_直接调拨
/// </summary>
[Injection(Named = "K3Cloud:StkTransferDirectSub")]
public class K3CloudStkTransferDirectSubPushService : K3CloudBasePushService<StkTransferPushData>
{
    public K3CloudStkTransferDirectSubPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkTransferPushData> GetPushQuery()
    {
        // Building the handle on Rep.Context keeps the write-back on the service's own database
        // client.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkTransferPushData localObject,
        Dictionary<string, object> pushObject)
    {
        // The base values come first, and every key assigned below overwrites its base value.
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // The stock-out organisation number is fixed for every pushed bill.
        pushObject["FStockOutOrgId.FNumber "] = "100";
        pushObject["FDate"] = DateTime.Now;
        pushObject["F_PBGK_PdaUser"] = localObject.Bill.CreateUserName;

        // Of the selected types, "SCYLQDDBD" gives "ZJDB01_SYS" and "WWYLQDDBD" gives
        // "ZJDB10_SYS". "ZJDBD" and "WWYLQD" are not listed, so they get "ZJDB08_SYS".
        switch (localObject.Bill.BillType)
        {
            case "CJLLSQDBD":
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

        // The K3Cloud header carries the local bill number, so the pushed bill can be traced back
        // to the local one.
        pushObject["F_PBHR_KC7PickMtrlNo"] = localObject.Bill.BillNo;
        // Each push object describes one entry: warehouses are sent by EsNumber, locations by
        // EsId, and {stockLoc} stays literal in the key.
        pushObject["[FBillEntry].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
        pushObject["[FBillEntry].FSrcStockId.FNumber"] = localObject.Entry_SrcWhArea.EsNumber;
        pushObject["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = localObject.Entry_SrcWhLoc.EsId;
        pushObject["[FBillEntry].FDestStockId.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
        pushObject["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
        pushObject["[FBillEntry].FQty"] = localObject.Entry.Qty;
        pushObject["[FBillEntry].FLot.FNumber"] = localObject.Entry.BatchNo;
        pushObject["[FBillEntry].F_PBGK_kc7Seq"] = localObject.Entry.Seq; //明细序号
        pushObject["[FBillEntry].FProduceDate"] = localObject.Entry.ProduceDate;
        pushObject["[FBillEntry].FExpiryDate"] = localObject.Entry.ExpiryDate;

        // The source links stay null when no outbound notice or notice entry is attached.
        pushObject["[FBillEntry]._SourceBillId_"] = localObject.OutNotice?.EsId;
        pushObject["[FBillEntry]._SourceBillEntryId_"] = localObject.OutNoticeEntry?.EsEntryId;
    }

    class InnerPushQuery : StkTransferPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// Only bills of these four types are selected for pushing.
        /// </summary>
        protected override List<string> QueryBillTypes => new() { "SCYLQDDBD", "ZJDBD", "WWYLQD", "WWYLQDDBD" };

        public override async Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base flag update runs on every call. A failed push stops here, and nothing is
            // written back.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // The whole batch is treated as one bill, found through the first object's Bill.Id; an
            // empty list makes First throw.
            var firstLocalObject = localObjects.First();

            //查询金蝶单据体关键字
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "STK_TransferDirect",
                FieldKeys = new List<string>() { "FID", "FBillNo", "FBillEntry_FEntryID AS FEntryID", "FBillEntry_FSeq AS FEntrySeq" },
                Filters = new List<QueryFilter>()
                {
                    new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo,""),
                }
            });

            // The transfer is reloaded with its entries, and its K3Cloud id and bill number are
            // saved before the entries are handled.
            var stkTransfer = await Context.Queryable<StkTransfer>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkTransfer.EsId = esSyncPushResult.TargetId;
            stkTransfer.EsBillNo = esSyncPushResult.TargetBillNo;

            await Context.Updateable(stkTransfer).ExecuteCommandAsync();

            foreach (var entry in stkTransfer.Entries)
            {
                // An entry takes the FEntryID of the returned row whose FEntrySeq equals its Seq;
                // for example, Seq 3 pairs with FEntrySeq 3. Entries without a match are left as
                // they are.
                var esEntryObj = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (esEntryObj != null)
                {
                    entry.EsEntryId = esEntryObj["FEntryID"]?.ToString() ?? "";
                }
            }
            // Every entry of the bill is written, including those left unchanged.
            await Context.Updateable(stkTransfer.Entries).ExecuteCommandAsync();
        }
    }
}
