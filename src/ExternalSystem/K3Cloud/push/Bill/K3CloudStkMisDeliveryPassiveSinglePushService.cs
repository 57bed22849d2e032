/*
 * Pushes stock adjustment bills of the six listed bill types to K3Cloud, where they become
 * STK_MisDelivery bills, and records the ids those bills receive. The inner handle loads the local
 * rows and shortens each bill's ContractProject. The service then builds each push object and
 * forces the entry quantity positive. After a successful save, UpdateFlag writes the target bill's
 * id, number and entry ids back to the local StkAdjustment bill and its entries.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

/// <summary>
/// 生产领料-被动领料
/// </summary>
/// <param name="scopeFactory"></param>
/// <param name="serviceProvider"></param>
[Injection(Named = "K3Cloud:StkMisDeliveryPassiveSingle")]
public class K3CloudStkMisDeliveryPassiveSinglePushService(
    IServiceScopeFactory scopeFactory,
    IServiceProvider serviceProvider)
    : K3CloudBasePushService<StkAdjustmentPushData>(scopeFactory, serviceProvider)
{
    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkAdjustmentPushData localObject,
        Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // This runs after the base mapping, so it replaces whatever quantity the base set; a local
        // Qty of -5 is pushed as 5.
        pushObject["[FEntity].FQty"] = Math.Abs(localObject.Entry.Qty);
    }

    /// <summary>
    /// Each call creates a handle that reads and updates through the repository's SqlSugar context.
    /// </summary>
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
            "QTCKD01_SYS", // 生产领料
            "003", // 生产退料
            "004", // 委外领料
            "QTCKD06_SYS", // 研发领料
            "QTCKD02_SYS", // 销售出库
            "QTCKD07_SYS", // 市场部费用领料
        ];

        public override async Task<List<StkAdjustmentPushData>> QueryLocalObject(DateTime? queryBeginTime = null,
            DateTime? queryEndTime = null, IList<string>? queryBillNos = null)
        {
            var list = await base.QueryLocalObject(queryBeginTime, queryEndTime, queryBillNos);
            foreach (var item in list)
            {
                // Keeps only the text before the first hyphen, so "P01-A-2" becomes "P01". A value
                // without a hyphen is unchanged and null stays null, and the returned list carries
                // the shortened value.
                item.Bill.ContractProject = item.Bill.ContractProject?.Split('-')[0];
            }
            return list;
        }

        public override async Task UpdateFlag(List<StkAdjustmentPushData> localObjects, EsSyncPushResult esSyncPushResult,
            bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            if (!esSyncPushResult.IsSuccess)
            {
                return;
            }

            // All pushed objects are assumed to share one local bill, found by the first object's
            // Bill.Id; an empty list makes First throw.
            var firstLocalObject = localObjects.First();

            var client = K3CloudInterface.GetK3CloudClient();
            // The query looks up the target bill by its number and returns one row per
            // STK_MisDelivery entry, with the entry id and sequence aliased so the loop below can
            // read them.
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

            // Local entries are matched to K3Cloud rows by sequence number, so Seq 3 takes the
            // FEntryID of the row whose FEntrySeq converts to 3. Entries with no match keep their
            // existing EsEntryId, and a null FEntryID becomes an empty string.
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
}
