/*
 * Pushes local StkAdjustment data to K3Cloud as STK_MisDelivery bills with no source bill, so
 * RuleId and SourceFormId are empty. AfterSetPushObject lets the base fill the push dictionary,
 * then overrides three fields and the entry quantity. After the base UpdateFlag succeeds, the
 * InnerPushQuery handle looks up the created bill by its number and saves its id and number on the
 * local StkAdjustment header. It then maps K3Cloud entry ids onto local entries by sequence.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

/// <summary>
/// 其他出库单
/// </summary>
[Injection(Named = "K3Cloud:StkMisDeliveryPushNoSource")]
public class K3CloudStkMisDeliveryNoSourcePushService : K3CloudBasePushService<StkAdjustmentPushData>
{
    public K3CloudStkMisDeliveryNoSourcePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {

    }

    protected override BasePushHandle<StkAdjustmentPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    #region 私有参数/方法

    protected override string RuleId => "";
    protected override string SourceFormId => "";
    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkAdjustmentPushData localObject, Dictionary<string, object> pushObject)
    {
        // The base fills pushObject first, and the writes below must come after it so the fixed
        // values replace anything it set for those keys.
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // These three keys get the same fixed values on every push, whatever localObject holds.
        pushObject["FDeptId.FNumber"] = "BM000137";
        pushObject["F_ora_Base3.FNumber"] = "BM000137";
        pushObject["F_ora_Assistant_qtr1.FNumber"] = "78";

        // Flips the sign of the quantity the base wrote, so 5 becomes -5 and -3 becomes 3.
        pushObject["[FEntity].FQty"] = -Convert.ToDecimal(pushObject["[FEntity].FQty"]?.ToString() ?? "");
    }

    private class InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : StkAdjustmentPushHandle(serviceProvider, context)
    {
        protected K3CloudInterface K3CloudInterface { get; } = serviceProvider.GetService<K3CloudInterface>();

        /// <summary>
        /// Supplies QTCKD as the only bill type code for the base handle.
        /// </summary>
        protected override List<string> QueryBillTypes => ["QTCKD"];

        public override async Task UpdateFlag(List<StkAdjustmentPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // Nothing is read back from K3Cloud when the push failed.
            if (!esSyncPushResult.IsSuccess)
                return;

            // Only the first object's Bill.Id is used to load the local record, and First throws
            // on an empty list.
            var firstLocalObject = localObjects.First();

            //查询推送后的单据信息
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "STK_MisDelivery",
                FieldKeys =
                [
                    "FID",
                    "FBillNo",
                    "FEntity_FEntryID AS FEntryID",
                    "FEntity_FSEQ AS FEntrySeq",
                ],
                Filters =
                [
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo),
                ]
            });

            //更新本地分录id信息
            var stkReceive = await Context.Queryable<StkAdjustment>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            // The header ids are saved before the entries, in a separate update.
            await Context.Updateable(stkReceive).ExecuteCommandAsync();

            foreach (var entry in stkReceive.Entries)
            {
                // An entry with Seq 1 takes FEntryID from the row whose FEntrySeq is 1. Unmatched
                // entries are left unchanged, and a null FEntryID is stored as an empty string.
                var esBillData = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (esBillData != null)
                    entry.EsEntryId = esBillData["FEntryID"]?.ToString() ?? "";
            }
            // Every loaded entry is written back, including those that found no matching row.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
    #endregion
}
