/*
 * Pushes local stock-in records of bill types CGRK and WWCGRK to the K3Cloud STK_InStock form,
 * generated from a PUR_ReceiveBill source through the named rule. AfterSetPushObject adds the
 * local bill number, creator and line sequence to the material, destination warehouse, quantity,
 * lot and dates. On success, InnerPushQuery reads the created bill back by number and writes its
 * id, number and entry ids onto the local StkInStock.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

/// <summary>
/// 金蝶云记录 - 采购入库单
/// </summary>
[Injection(Named = "K3Cloud:StkInStock")]
public class K3CloudStkInStockPushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudStkInStockPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "PUR_ReceiveBill-STK_InStock";
    protected override string SourceFormId =>"PUR_ReceiveBill";

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject, Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
        pushObject["FDate"] = DateTime.Now;
        // The local bill number goes in a custom header field, and each entry also sends its local
        // Seq, so every target line carries the sequence it came from.
        pushObject["F_PBGK_KC7BillNo"] = localObject.Bill.BillNo;
        pushObject["F_PBGK_PdaUser"] = localObject.Bill.CreateUserName;
        pushObject["[FInStockEntry].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
        // Receipts use the destination warehouse and location, whereas the return push uses the
        // source ones. The location is sent by its EsId.
        pushObject["[FInStockEntry].FStockId.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
        pushObject["[FInStockEntry].FStockLocId.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
        pushObject["[FInStockEntry].FRealQty"] = localObject.Entry.Qty;
        pushObject["[FInStockEntry].FLot.FNumber"] = localObject.Entry.BatchNo;
        pushObject["[FInStockEntry].F_PBGK_KC7Seq"] = localObject.Entry.Seq;
        pushObject["[FInStockEntry].FProduceDate"] = localObject.Entry.ProduceDate;
        pushObject["[FInStockEntry].FExpiryDate"] = localObject.Entry.ExpiryDate;
        // Null-conditional access leaves the source links null when the record has no receive
        // bill.
        pushObject["[FInStockEntry]._SourceBillId_"] = localObject.Receive?.EsId;
        pushObject["[FInStockEntry]._SourceBillEntryId_"] = localObject.ReceiveEntry?.EsEntryId;
    }

    private class InnerPushQuery : StkInStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        }


        protected override List<string> QueryBillTypes => new List<string>
        {
            "CGRK",
            "WWCGRK", //外委加工入库
        };

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update runs on every call. The steps below are skipped when the push
            // failed.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // First throws if the list is empty. Only the first item's bill is reloaded, and its
            // header is saved before its lines.
            var firstLocalObject = localObjects.First();
            //请求ES单据明细
            var billList = await K3CloudInterface.GetK3CloudClient()
                .QueryBillData(new()
                {
                    FormId = "STK_InStock",
                    FieldKeys =
                    [
                        "FID",
                        "FBillNo",
                        "FInStockEntry_FEntryID AS FEntryID",
                        "FInStockEntry_FSEQ AS FEntrySeq",
                    ],
                    Filters =
                    [
                        new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                    ]
                });
            //修改单据
            var bill = await Context.Queryable<StkInStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            bill.EsId = esSyncPushResult.TargetId;
            bill.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(bill).ExecuteCommandAsync();
            //修改单据行
            foreach (var entry in bill.Entries)
            { 
                var entryItem = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (entryItem != null)
                    entry.EsEntryId =entryItem["FEntryID"]?.ToString() ?? "";
            }
            // All loaded lines are written back, whether they were matched or not.
            await Context.Updateable(bill.Entries).ExecuteCommandAsync();

        }
    }
}
