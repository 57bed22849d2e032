/*
 * Pushes local stock-in bills to K3Cloud as STK_InStock bills and writes the resulting K3Cloud
 * identifiers back. GetPushQuery gives the base service an InnerPushQuery built on the shared
 * ServiceProvider and repository context. After the base UpdateFlag succeeds, that handle re-reads
 * the new bill by its number and stores its id and number on the local StkInStock header. It then
 * copies each K3Cloud entry id onto the local entry with the same sequence.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;



namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill;

/// <summary>
/// 采购入库单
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

    #region 私有参数/方法

    /// <summary>
    /// Both the rule and the source form refer to PUR_ReceiveBill, and IsSumQtyToBeforePush is
    /// turned off for this push.
    /// </summary>
    protected override string RuleId => "PUR_ReceiveBill-STK_InStock";
    protected override string SourceFormId => "PUR_ReceiveBill";
    protected override bool IsSumQtyToBeforePush => false;

    private class InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : StkInStockPushHandle(serviceProvider, context)
    {
        /// <summary>
        /// Resolved once per handle with GetService, which yields null if K3CloudInterface is not
        /// registered.
        /// </summary>
        protected K3CloudInterface K3CloudInterface { get; } = serviceProvider.GetService<K3CloudInterface>();

        protected override List<string> QueryBillTypes => ["RKD"];

        public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // A failed push stops after the base flag update, so no K3Cloud query or local id
            // write happens.
            if (!esSyncPushResult.IsSuccess)
                return;

            // Only the first local object's bill is written back, and First throws if the list is
            // empty.
            var firstLocalObject = localObjects.First();

            //查询推送后的单据信息
            var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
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
                    new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo),
                ]
            });

            //更新本地分录id信息
            var stkInStock = await Context.Queryable<StkInStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
            stkInStock.EsId = esSyncPushResult.TargetId;
            stkInStock.EsBillNo = esSyncPushResult.TargetBillNo;
            await Context.Updateable(stkInStock).ExecuteCommandAsync();

            foreach (var entry in stkInStock.Entries)
            {
                // Rows are matched by sequence: a local entry with Seq 2 takes the FEntryID of the
                // row whose FEntrySeq converts to 2. Entries with no match keep their old
                // EsEntryId, and a null FEntryID becomes an empty string.
                var esBillData = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                if (esBillData != null)
                    entry.EsEntryId = esBillData["FEntryID"]?.ToString() ?? "";
            }
            // All loaded entries are saved, matched or not, in a second update after the header.
            await Context.Updateable(stkInStock.Entries).ExecuteCommandAsync();
        }
    }
    #endregion
}
