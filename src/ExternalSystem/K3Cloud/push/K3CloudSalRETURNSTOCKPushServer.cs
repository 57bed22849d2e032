/*
 * Pushes local stock-in records of bill type QTCKD to the K3Cloud SAL_RETURNSTOCK form, generated
 * from a SAL_RETURNNOTICE source through the named rule. AfterSetPushObject fills header and entry
 * fields on each outgoing object after the base class has built it. On a successful push,
 * InnerPushQuery reads the created bill back by its number. It then stores the target id, the bill
 * number and the per-line entry ids on the local StkInStock.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

/// <summary>
/// 金蝶云记录 - 销售退库
/// </summary>
[Injection(Named = "K3Cloud:SalRETURNSTOCK")]
public class K3CloudSalRETURNSTOCKPushServer : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudSalRETURNSTOCKPushServer(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        // Passing Rep.Context makes the handler query and update through the same database client
        // as the service.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId => "SalReturnNotice-SalReturnStock";
    protected override string SourceFormId =>"SAL_RETURNNOTICE";
    
    protected override bool IsSumQtyToBeforePush =>false;



    private class InnerPushQuery : StkInStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        }


        protected override List<string> QueryBillTypes => new List<string>
        {
            "QTCKD",
        };

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update runs on every call. The read-back below runs only when the push
            // succeeded.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // First throws on an empty list, and only the first item's bill is reloaded and
            // updated.
            var firstLocalObject = localObjects.First();
            //请求ES单据明细
            var billList = await K3CloudInterface.GetK3CloudClient()
                .QueryBillData(new()
                {
                    FormId = "SAL_RETURNSTOCK",
                    FieldKeys =
                    [
                        "FID",
                        "FBillNo",
                        "FEntity_FENTRYID AS FEntryID",
                        "FEntity_FSEQ AS FEntrySeq",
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
            // The header is saved before the lines are matched, so the new id and number are kept
            // even if a later step throws.
            await Context.Updateable(bill).ExecuteCommandAsync();
            //修改单据行
            foreach (var entry in bill.Entries)
            { 
                var entryItem = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (entryItem != null)
                    entry.EsEntryId =entryItem["FEntryID"]?.ToString() ?? "";
            }
            await Context.Updateable(bill.Entries).ExecuteCommandAsync();

        }
    }

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject, Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
        // These assignments run after the base call, so they replace any value it set for the same
        // key. The date is the current local time, and the return reason is sent empty.
        pushObject["FDate"] = DateTime.Now;
        pushObject["FReturnReason.FNumber"] = "";
        pushObject["FStockDeptId.FNumber"] = localObject.Bill.Department.EsNumber;
        // Keys prefixed with [FEntity] are entry-level fields. The stock location takes the
        // location's EsId rather than an EsNumber.
        pushObject["[FEntity].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
        pushObject["[FEntity].FStockId.FNumber"] = localObject.Entry_SrcWhArea.EsNumber;
        pushObject["[FEntity].FStocklocId.{stockLoc}.FNumber"] = localObject.Entry_SrcWhLoc.EsId;
        pushObject["[FEntity].FRealQty"] = localObject.Entry.Qty;
        pushObject["[FEntity].FLot.FNumber"] = localObject.Entry.BatchNo;
        pushObject["[FEntity].FProduceDate"] = localObject.Entry.ProduceDate;
        pushObject["[FEntity].FExpiryDate"] = localObject.Entry.ExpiryDate;
        // The source bill and entry ids come from the linked notice and are null when no notice is
        // attached.
        pushObject["[FEntity]._SourceBillId_"] = localObject.InNotice?.EsId;
        pushObject["[FEntity]._SourceBillEntryId_"] = localObject.InNoticeEntry?.EsEntryId;
    }
}
