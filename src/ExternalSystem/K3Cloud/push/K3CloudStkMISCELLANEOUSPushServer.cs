/*
 * Pushes local stock-in records to K3Cloud as STK_MISCELLANEOUS bills and writes the returned
 * cloud ids back onto the local bill and its entries. The nested query handle selects the local
 * records. AfterSetPushObject fills one field map per local record. BeforeCloudSaveBill then reads
 * the first map's "_TargetOrgId_" value to set the save's target organization. After a successful
 * push, UpdateFlag looks up the saved bill by its number and matches cloud entries to local
 * entries by sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Kingdee.CDP.WebApi.SDK.Core;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push;

[Injection(Named = "K3Cloud:StkMISCELLANEOUS")]
public class K3CloudStkMISCELLANEOUSPushServer : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudStkMISCELLANEOUSPushServer(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) :
        base(scopeFactory, serviceProvider)
    {
    }

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        // The handle shares the repository's database context, so its reads and the writes in
        // UpdateFlag go through Rep.Context.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    protected override string RuleId { get; } = "106900ee-dbf1-457b-8df9-2ea6a1a27cbc";
    protected override string SourceFormId { get; } = "PBGK_RKSQ";
    protected override bool IsSumQtyToBeforePush { get; } = false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject,
        Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
        // The bill date is the time of the push, not a date taken from the local record.
        pushObject["FDate"] = DateTime.Now;
        // A missing supplier only leaves this field null. The warehouse, material, area and
        // location below are dereferenced directly, so they must be present.
        pushObject["FSUPPLIERID.FNumber"] = localObject.Bill.Supplier?.EsNumber;
        pushObject["FStockOrgId.FNumber"] = localObject.Bill_Warehouse.EsNumber;
        pushObject["[FEntity].FMaterialId.FNumber"] = localObject.Entry_Material.EsNumber;
        pushObject["[FEntity].FSTOCKID.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
        // The location is sent by EsId, while the other references are sent by EsNumber.
        pushObject["[FEntity].FStocklocId.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
        pushObject["[FEntity].FQty"] = localObject.Entry.Qty;
        //批号
        pushObject["[FEntity].FLot.FNumber"] = localObject.Entry.BatchNo;
        //生产日期
        pushObject["[FEntity].FPRODUCEDATE"] = localObject.Entry.ProduceDate;
        //有效期至
        pushObject["[FEntity].FEXPIRYDATE"] = localObject.Entry.ExpiryDate;

        //源单单号
        var stkInNoticeRepository = App.GetService<SqlSugarRepository<StkInNotice>>(ServiceProvider);
        var stkInNoticeEntryRepository = App.GetService<SqlSugarRepository<StkInNoticeEntry>>(ServiceProvider);
        // The source bill is the stock-in notice whose Id matches the receive entry's SrcBillId.
        // The source entry is matched on EntryId. If no row is found, null is sent.
        pushObject["[FEntity]._SourceBillId_"] = stkInNoticeRepository
            .GetFirst(r => r.Id == localObject.ReceiveEntry.SrcBillId)?.EsId;
        pushObject["[FEntity]._SourceBillEntryId_"] = stkInNoticeEntryRepository
            .GetFirst(r => r.EntryId == localObject.ReceiveEntry.SrcBillEntryId)?.EsEntryId;
        //组织间结算的新增内容，默认为库存组织Id
        pushObject["_TargetOrgId_"] = localObject.Bill_Warehouse.EsId;
    }

    protected override void BeforeCloudSaveBill(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects,
        SysUser createUser, SaveBillParam saveParam, K3CloudClient client)
    {
        base.BeforeCloudSaveBill(pushSetting, pushObjects, createUser, saveParam, client);
        // First throws on an empty list. A null value converts to 0, and a non-numeric value
        // throws.
        saveParam.TargetOrgId = Convert.ToInt32(pushObjects.First()["_TargetOrgId_"]);
    }

    private class InnerPushQuery : StkInStockPushHandle
    {
        protected K3CloudInterface K3CloudInterface { get; }

        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider,
            context)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }
        /// <summary>
        /// Only local bills with one of these three bill type codes are queried.
        /// </summary>
        protected override List<string> QueryBillTypes => new List<string>
        {
            "QTRKSQ",
            "QTRKSH",
            "QTRK",
        };

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // After a failed push only the base flag update runs, and no cloud ids are written.
            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }
            
            // Only the first record's Bill.Id is used, so every record in the list is written back
            // to that one bill.
            var firstLocalObject = localObjects.First();

            // The query returns one row per entry of the saved cloud bill. Entry id and sequence
            // are aliased so they can be read by name below.
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "STK_MISCELLANEOUS",
                FieldKeys = new List<string>
                {
                    "FID",
                    "FBillNo",
                    "FEntity_FEntryID AS FEntryID",
                    "FEntity_FSEQ AS FEntrySeq",
                },
                Filters = new List<QueryFilter>
                {
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                }
            });
            var stkInStock = await Context.Queryable<StkInStock>().Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkInStock.EsId = esSyncPushResult.TargetId;
            stkInStock.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkInStock).ExecuteCommandAsync();

            foreach (var entry in stkInStock.Entries)
            {
                // For example, a local entry with Seq 2 takes the row whose FEntrySeq is 2.
                // Entries without a matching row keep their previous EsEntryId.
                var cloudData = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (cloudData != null)
                {
                    // A null cloud entry id is stored as an empty string.
                    entry.EsEntryId = cloudData["FEntryID"]?.ToString() ?? "";
                }
            }

            // Updating the bill writes only the header row, so the entries are saved in a separate
            // call.
            await Context.Updateable(stkInStock.Entries).ExecuteCommandAsync();
        }
    }
}
