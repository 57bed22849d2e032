/*
 * Pushes local stock transfers of bill type "JSFHTZDDBD" to K3Cloud as direct transfer bills, with
 * SAL_DELIVERYNOTICE as the source form and "DeliveryNotice-StkTransferDirect" as the rule.
 * AfterSetPushObject fills the header and entry fields on each push object after the base has
 * filled its own. The nested handle picks which bills are pushed. After a successful push, it
 * queries the new K3Cloud bill by number and writes the K3Cloud bill id, bill number and entry ids
 * back onto the local transfer and its entries.
 */
using Kingdee.CDP.WebApi.SDK;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 金蝶云_发货通知单_直接调拨
/// </summary>
[Injection(Named = "K3Cloud:StkTransferDirectSAL")]
public class K3CloudStkTransferDirectSALPushService : K3CloudBasePushService<StkTransferPushData>
{
    public K3CloudStkTransferDirectSALPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkTransferPushData> GetPushQuery()
    {
        // The handle gets this service's provider and repository context, so the write-back goes
        // through the same database client.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "DeliveryNotice-StkTransferDirect";

    protected override string SourceFormId => "SAL_DELIVERYNOTICE";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkTransferPushData localObject,
        Dictionary<string, object> pushObject)
    {
        // The base fields are set first, so the assignments below replace any base value under the
        // same key.
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // FDate is the time of the push, not the date of the local bill.
        pushObject["FDate"] = DateTime.Now;
        pushObject["F_PBGK_PdaUser"] = localObject.Bill.CreateUserName;

        // Two local types share "ZJDB01_SYS", and any unlisted type falls to "ZJDB08_SYS". The
        // "JSFHTZDDBD" bills that this handle selects are not listed, so they take the default.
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

        // Keys prefixed with "[FBillEntry]." fill entry-level fields. Warehouses are sent by
        // EsNumber and locations by EsId, and the {stockLoc} segment stays literally in the key.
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

        // Both source links become null when the transfer has no outbound notice or notice entry.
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

        protected override List<string> QueryBillTypes => new() { "JSFHTZDDBD" };

        public override async Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base flag update always runs. The write-back below happens only when the push
            // succeeded.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // The local bill is identified through the first object's Bill.Id; First throws if the
            // list is empty.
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

            // The transfer is reloaded with its entries, so the ids are written onto the stored
            // rows rather than onto the push objects.
            var stkTransfer = await Context.Queryable<StkTransfer>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkTransfer.EsId = esSyncPushResult.TargetId;
            stkTransfer.EsBillNo = esSyncPushResult.TargetBillNo;

            await Context.Updateable(stkTransfer).ExecuteCommandAsync();

            foreach (var entry in stkTransfer.Entries)
            {
                // Entries are matched by sequence. For example, local Seq 2 takes the FEntryID of
                // the returned row whose FEntrySeq is 2. An entry with no matching row keeps its
                // previous EsEntryId.
                var esEntryObj = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (esEntryObj != null)
                {
                    entry.EsEntryId = esEntryObj["FEntryID"]?.ToString() ?? "";
                }
            }
            // All entries are saved, whether or not they were matched.
            await Context.Updateable(stkTransfer.Entries).ExecuteCommandAsync();
        }
    }
}
