/*
 * Pushes local stock-in data to K3Cloud as STK_MISCELLANEOUS bills with no source form, using an
 * InnerPushQuery derived from StkInStockStkInNoticePushHandle. AfterSetPushObject adds nothing
 * beyond the base. When the base UpdateFlag has run for a successful push, the handle queries the
 * new bill by its number and records its id and number on the local StkInStock header. It then
 * copies each K3Cloud entry id to the local entry with the matching sequence.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

/// <summary>
/// 其他入库单
/// </summary>
[Injection(Named = "K3Cloud:StkMiscellaneousPushChange")]
public class K3CloudStkMiscellaneousChangePushService : K3CloudBasePushService<StkInStockPushData>
{
    public K3CloudStkMiscellaneousChangePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {

    }

    protected override BasePushHandle<StkInStockPushData> GetPushQuery()
    {
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    #region 私有参数/方法

    protected override string RuleId => "";
    protected override string SourceFormId => "";
    protected override bool IsSumQtyToBeforePush => false;

    /// <summary>
    /// Overrides only to call the base, so the push dictionary is exactly what the base builds.
    /// </summary>
    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject, Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);
    }

    private class InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : StkInStockStkInNoticePushHandle(serviceProvider, context)
    {
        /// <summary>
        /// Resolved from the container when the handle is built, and GetService returns null if no
        /// K3CloudInterface is registered.
        /// </summary>
        protected K3CloudInterface K3CloudInterface { get; } = serviceProvider.GetService<K3CloudInterface>();

        /// <summary>
        /// QTRKD is the sole bill type code given to the base handle.
        /// </summary>
        protected override List<string> QueryBillTypes => ["QTRKD"];

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // A failed push leaves the local ids untouched.
            if (!esSyncPushResult.IsSuccess)
                return;

            // First throws on an empty list, and only this object's bill is updated.
            var firstLocalObject = localObjects.First();

            //查询推送后的单据信息
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "STK_MISCELLANEOUS",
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
            var stkReceive = await Context.Queryable<StkInStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkReceive.EsId = esSyncPushResult.TargetId;
            stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkReceive).ExecuteCommandAsync();

            foreach (var entry in stkReceive.Entries)
            {
                // Entries pair with K3Cloud rows by sequence number, so Seq 3 pairs with FEntrySeq
                // 3. Entries without a row keep their current EsEntryId, and a null FEntryID is
                // saved as an empty string.
                var esBillData = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (esBillData != null)
                    entry.EsEntryId = esBillData["FEntryID"]?.ToString() ?? "";
            }
            // Saves every loaded entry after the header update, in its own command.
            await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
        }
    }
    #endregion
}
