/*
 * Pushes local stock receipts to K3Cloud as purchase receive bills converted from purchase orders,
 * then writes the resulting K3Cloud ids back onto the local receipt and its entries. The outer
 * service sets the conversion rule and source form, and fills bill-level and detail-entity fields
 * for each local object. A nested handler sets the local bill type codes and extends flag
 * updating. After a successful push it reads the new K3Cloud bill by number, matches each local
 * entry to a returned detail row by comparing its fields, and stores the matched row's entry id.
 */
using System.Collections.Concurrent;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

[Injection(Named = "K3Cloud:PurReceiveBill")]
public class K3CloudPurReceivePushService : K3CloudBasePushService<StkReceivePushData>
{
    public K3CloudPurReceivePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkReceivePushData> GetPushQuery()
    {
        // A new handler is built on each call and shares the repository's database context, so its
        // reads and updates go through the same client as the base service.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    class InnerPushQuery : StkReceivePushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }
        
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        protected override List<string> QueryBillTypes
        {
            get
            {
                // The four bill type codes this handler supplies to its base; a new list is built
                // on every read.
                return new List<string> { "CGSH", "WWCGSH", "QTRKSH", "QTRKSQRK" };
            }
        }
        
        
        public override async Task UpdateFlag(List<StkReceivePushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base update always runs first; the K3Cloud write-back below happens only when
            // the push succeeded.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            // Only the first object's bill id is used, so the write-back targets the bill of that
            // object.
            var firstLocalObject = localObjects.First();

            // Fetches every detail row of the target bill by its number, with aliased field keys
            // so the matching below can read them by short names.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "PUR_ReceiveBill",
                FieldKeys = new()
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
                    "FProduceDate",
                    "FExpiryDate"
                },
                Filters = new()
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });
            
            // Navigation collections are loaded so each entry's Material, WhArea and WhLoc are
            // available for comparison.
            var stkReceive = await Context.Queryable<StkReceive>().IncludeNavCol()
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkReceive).ExecuteCommandAsync();
            
            foreach (var entry in stkReceive.Entries)
            {
                // First throws if no pushed object carries this entry's source entry id.
                var billEntry = localObjects.First(u => u.InNoticeEntry.EntryId == entry.SrcBillEntryId).InNoticeEntry;
                
                // A row matches only when every checked field agrees, with missing values read as
                // empty strings; the first matching row wins.
                var billData = billList.FirstOrDefault(u =>
                {
                    if ((u["FMaterialIdNumber"]?.ToString() ?? "") != entry.Material.EsNumber)
                    {
                        return false;
                    }
                    if ((u["FLot_TEXT"]?.ToString() ?? "") != entry.BatchNo)
                    {
                        return false;
                    }
                    if ((u["FStockIDNumber"]?.ToString() ?? "") != entry.WhArea.EsNumber)
                    {
                        return false;
                    }
                    // A K3Cloud location of "0" matches any local location, so a row with
                    // FStockLocId "0" passes whatever WhLoc.EsId holds.
                    if ((u["FStockLocId"]?.ToString() ?? "") != entry.WhLoc.EsId && (u["FStockLocId"]?.ToString() ?? "") != "0")
                    {
                        return false;
                    }
                    // Compared as decimals, so a returned "5" equals a local 5.0.
                    if (Convert.ToDecimal(u["FActReceiveQty"]) != entry.Qty)
                    {
                        return false;
                    }
                    if ((u["FSourceBillEntryId"]?.ToString() ?? "") != billEntry.EsEntryId)
                    {
                        return false;
                    }
                    // Dates are compared only when K3Cloud returns one; an empty FProduceDate or
                    // FExpiryDate never excludes a row.
                    if ((u["FProduceDate"]?.ToString() ?? "") != "" && Convert.ToDateTime(u["FProduceDate"]) != entry.ProduceDate) 
                    {
                        return false;
                    }
                    if ((u["FExpiryDate"]?.ToString() ?? "") != "" && Convert.ToDateTime(u["FExpiryDate"]) != entry.ExpiryDate) 
                    {
                        return false;
                    }
                    return true;
                });
                // Entries with no matching row keep their previous EsEntryId.
                if (billData != null)
                {
                    entry.EsEntryId = billData["FEntryID"]?.ToString() ?? "";
                }
            }
            // All entries are saved in one update after the loop.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }

    protected override string RuleId => "PUR_PurchaseOrder-PUR_ReceiveBill";

    protected override string SourceFormId => "PUR_PurchaseOrder";
    
    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkReceivePushData localObject,
        Dictionary<string, object> pushObject)
    {
        // 执行默认的
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
        
        // FDate takes the current time at push, not the local bill's date.
        pushObject["FDate"] = DateTime.Now;
        pushObject["F_PBGK_KC7BillNo"] = localObject.Bill.BillNo;
        pushObject["F_PBGK_PdaUser"] = localObject.Bill.CreateUserName;
        
        // 物料 单据体
        pushObject["[FDetailEntity].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
        // 仓库 单据体
        pushObject["[FDetailEntity].FStockId.FNumber"] = localObject.Entry_WhArea.EsNumber;
        
        // 库区 单据体
        pushObject["[FDetailEntity].FStockLocId.{stockLoc}.FNumber"] = localObject.Entry_WhLoc.EsId;
            
        // 实收数量 单据体
        pushObject["[FDetailEntity].FActReceiveQty"] = localObject.Entry.Qty;
        // 非必录，无批号的时候不用赋值
        pushObject["[FDetailEntity].FLot.FNumber"] = localObject.Entry.BatchNo;
        // 这个是原KC的字段，没啥用，但勾了必录
        pushObject["[FDetailEntity].F_PBGK_KC7Seq"] = localObject.Entry.Seq;
        // 存货地点
        pushObject["[FDetailEntity].FSelfLocation"] = localObject.Entry.WhLoc.Name;

        // 生产日期，非必录
        pushObject["[FDetailEntity].FProduceDate"] = localObject.Entry.ProduceDate;
        // 有效期至，非必录
        pushObject["[FDetailEntity].FExpiryDate"] = localObject.Entry.ExpiryDate;

        // Null-conditional reads write null for both source ids when the object has no in-notice
        // or in-notice entry.
        pushObject["[FDetailEntity]._SourceBillId_"] = localObject.InNotice?.EsId;
        pushObject["[FDetailEntity]._SourceBillEntryId_"] = localObject.InNoticeEntry?.EsEntryId;
    }
}
