/*
 * Pushes stock adjustment bills whose bill types end in _TH to K3Cloud, using rule
 * STK_MisDelivery-STK_MisDelivery from source form STK_MisDelivery, then records the ids they
 * receive. While each push object is built, it derives a contract field from ContractProject,
 * strips _TH from the bill type and forces the quantity positive. Before the save it overrides the
 * save parameter's target bill type. After a successful save, UpdateFlag copies the target bill's
 * id, number and entry ids onto the local StkAdjustment bill and its entries.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

/// <summary>
/// 生产领料-退料
/// </summary>
/// <param name="scopeFactory"></param>
/// <param name="serviceProvider"></param>
[Injection(Named = "K3Cloud:StkMisDeliveryReturn")]
public class K3CloudStkMisDeliveryReturnPushService(
    IServiceScopeFactory scopeFactory,
    IServiceProvider serviceProvider)
    : K3CloudBasePushService<StkAdjustmentPushData>(scopeFactory, serviceProvider)
{
    protected override string RuleId => "STK_MisDelivery-STK_MisDelivery";

    protected override string SourceFormId => "STK_MisDelivery";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkAdjustmentPushData localObject,
        Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // Drops the last hyphen-separated segment, so "P01-A-2" yields "P01-A". A value with no
        // hyphen, or a null ContractProject, yields an empty string.
        string[]? parts = localObject.Bill.ContractProject?.Split('-');
        string result = parts != null && parts.Length > 1
            ? string.Join("-", parts.Take(parts.Length - 1))
            : string.Empty;
    
        pushObject["F_WCBW_Base_qtr.FNumber"] = result;
        // Keeps the text before the first "_TH", so QTCKD01_SYS_TH is pushed as QTCKD01_SYS and
        // 003_TH as 003.
        pushObject["FBillTypeID.FNumber"] = localObject.Bill.BillType.Split("_TH")[0].ToString() ;
        // Set after the base mapping so it replaces the base quantity; -5 becomes 5.
        pushObject["[FEntity].FQty"] = Math.Abs(localObject.Entry.Qty);
    }

    protected override BasePushHandle<StkAdjustmentPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    private class InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context)
        : StkAdjustmentPushHandle(serviceProvider, context)
    {
        protected K3CloudInterface K3CloudInterface { get; } = serviceProvider.GetService<K3CloudInterface>()!;

        protected override List<string> QueryBillTypes =>
        [
            "QTCKD01_SYS_TH", // 生产退料
            "003_TH", // 生产退料
            "004_TH", // 委外退料
            "QTCKD06_SYS_TH", // 研发退料
            "QTCKD02_SYS_TH", // 销售出库
            "QTCKD07_SYS_TH", // 市场部费用退料
        ];

        public override async Task UpdateFlag(List<StkAdjustmentPushData> localObjects, EsSyncPushResult esSyncPushResult,
            bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // One local bill is assumed for the whole batch, found through the first object's
            // Bill.Id; an empty list makes First throw.
            var firstLocalObject = localObjects.First();

            var client = K3CloudInterface.GetK3CloudClient();
            // Rows come from the STK_MisDelivery bill with the target number, one per entry, with
            // entry id and sequence aliased to FEntryID and FEntrySeq.
            var billList = await client.QueryBillData(new QueryBillParam
            {
                FormId = "STK_MisDelivery",
                FieldKeys = ["FID", "FBillNo", "FEntity_FEntryID AS FEntryID", "FEntity_FSEQ AS FEntrySeq"],
                Filters =
                [
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                ]
            });

            var bill = (await Context.Queryable<StkAdjustment>()
                .Includes(u => u.Entries)
                .FirstAsync(u => u.Id == firstLocalObject.Bill.Id))!;

            bill.EsId = esSyncPushResult.TargetId;
            bill.EsBillNo = esSyncPushResult.TargetBillNo;

            await Context.Updateable(bill).ExecuteCommandAsync();

            // Pairing is by sequence: Seq 2 takes the FEntryID of the row whose FEntrySeq converts
            // to 2. Unmatched entries keep their EsEntryId, and a null FEntryID is stored as an
            // empty string.
            foreach (var entry in bill.Entries)
            {
                var billData = billList
                    .FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);

                if (billData != null)
                {
                    entry.EsEntryId = billData["FEntryID"]?.ToString() ?? "";
                }
            }

            await Context.Updateable(bill.Entries).ExecuteCommandAsync();
        }
    }

    protected override void BeforeCloudSaveBill(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects,
        SysUser createUser, SaveBillParam saveParam, K3CloudClient client)
    {
        base.BeforeCloudSaveBill(pushSetting, pushObjects, createUser, saveParam, client);

        // Assigned after the base call, so it replaces any TargetBillTypeId the base set.
        saveParam.TargetBillTypeId = "";
    }
}
