/*
 * Pushes local stock in-stock records of bill types CGRK and WWCGRK into the K3Cloud STK_InStock
 * form, using the given rule id and source form id, and fills the header and entry fields from
 * each record. Each GetPushQuery call builds a new InnerPushQuery over the repository's database
 * context. After a successful push, that handle reads the created target bill back by its bill
 * number. It then writes the target id, bill number and entry ids onto the local StkInStock and
 * its entries, matching entries by sequence number.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Application.ExternalSystem.Dto;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill
{
    [Injection(Named = "K3Cloud:StkMiscellaneousTake")]
    public class K3CloudStkMiscellaneousTakePushServer : K3CloudBasePushService<StkInStockPushData>
    {
        public K3CloudStkMiscellaneousTakePushServer(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkInStockPushData> GetPushQuery()
        {
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "PUR_ReceiveBill-STK_InStock";
        protected override string SourceFormId => "PUR_ReceiveBill";
        protected override bool IsSumQtyToBeforePush => false;

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject, Dictionary<string, object> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);

            // The header date is the push time on the local clock, not the date of the local bill.
            pushObject["FDate"] = DateTime.Now;
            pushObject["F_PBGK_KC7BillNo"] = localObject.Bill.BillNo;
            pushObject["F_PBGK_PdaUser"] = localObject.Bill.CreateUserName;

            pushObject["[FInStockEntry].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
            pushObject["[FInStockEntry].FStockId.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
            // Unlike the material and warehouse fields, the stock location is sent as its EsId,
            // and the key keeps the literal {stockLoc} segment.
            pushObject["[FInStockEntry].FStockLocId.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
            pushObject["[FInStockEntry].FRealQty"] = localObject.Entry.Qty;
            pushObject["[FInStockEntry].FLot.FNumber"] = localObject.Entry.BatchNo;
            pushObject["[FInStockEntry].F_PBGK_KC7Seq"] = localObject.Entry.Seq;
            pushObject["[FInStockEntry].FPRODUCEDATE"] = localObject.Entry.ProduceDate;
            pushObject["[FInStockEntry].FEXPIRYDATE"] = localObject.Entry.ExpiryDate;
            // When the record has no linked receive bill or receive entry, the source ids are sent
            // as null.
            pushObject["[FInStockEntry]._SourceBillId_"] = localObject.Receive?.EsId;
            pushObject["[FInStockEntry]._SourceBillEntryId_"] = localObject.ReceiveEntry?.EsEntryId;
        }

        /// <summary>
        /// 金蝶推送查询
        /// </summary>
        private class InnerPushQuery : StkInStockPushHandle
        {
            protected K3CloudInterface K3CloudInterface { get; }
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }
            
            /// <summary>
            /// 单据类型
            /// </summary>
            protected override List<string> QueryBillTypes => new() {"CGRK", "WWCGRK"};
            
            public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                // The base flag update runs whatever the result; a failed push returns before any
                // write-back, so local Es fields stay unchanged.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                if (!esSyncPushResult.IsSuccess)
                {
                    return;
                }

                // Only the first object's bill is written back, and First throws if the list is
                // empty.
                var firstLocalObject = localObjects.First();
                // The aliases make each returned row carry FEntryID and FEntrySeq keys, one row
                // per entry of the target bill.
                var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
                {
                    FormId = "STK_InStock",
                    FieldKeys = new List<string>
                    {
                        "FID",
                        "FBillNo",
                        "FInStockEntry_FEntryID AS FEntryID",
                        "FInStockEntry_FSEQ AS FEntrySeq",
                    },
                    Filters = new List<QueryFilter>
                    {
                        new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                    }
                });
                
                // 更新ES单据
                var bill = await Context.Queryable<StkInStock>()
                .Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // The header update must run before the entry loop, which needs the entries loaded
                // by Includes above.
                bill.EsId = esSyncPushResult.TargetId;
                bill.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(bill).ExecuteCommandAsync();

                // 更新ES单据明细行
                foreach (var entry in bill.Entries)
                {
                    // Entries match by sequence: a local entry with Seq 2 takes the FEntryID of
                    // the row whose FEntrySeq is 2, and a non-numeric sequence makes
                    // Convert.ToInt32 throw.
                    var billEntry = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (billEntry != null)
                    {
                        // A null FEntryID is stored as an empty string, and an entry with no
                        // matching row keeps its previous EsEntryId.
                        entry.EsEntryId = billEntry["FEntryID"]?.ToString() ?? "";
                    }
                }
                // Every loaded entry is saved, including entries that found no match.
                await Context.Updateable(bill.Entries).ExecuteCommandAsync();
            }
        }
        
    }
}
