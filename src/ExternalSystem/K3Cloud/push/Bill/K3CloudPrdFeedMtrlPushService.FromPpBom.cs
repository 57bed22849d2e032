/*
 * Registered under the name K3Cloud:PrdFeedMtrl, this service pushes from source form PRD_PPBOM
 * with rule PRD_PPBOM2FEEDMTRL and delegates to a private StkOutStockPushHandle limited to bill
 * type SCLLBLD. Once the base UpdateFlag has run and the push result reports success, the handle
 * queries K3Cloud form PRD_FeedMtrl by the returned bill number. It then copies the target id, the
 * bill number and the per-line entry ids back onto the local StkOutStock bill and its entries.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Linq.Expressions;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.push.Bill
{

    /// <summary>
    /// 【生产投料单】下推【生产领料单（BOM模式）】
    /// </summary>
    [Injection(Named = "K3Cloud:" + nameof(StkBillEnum.PrdFeedMtrl))]
    public class K3CloudPrdFeedMtrlPushService : K3CloudBasePushService<StkOutStockPushData>
    {
        public K3CloudPrdFeedMtrlPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// 金蝶下推规则Id
        /// </summary>
        protected override string RuleId => "PRD_PPBOM2FEEDMTRL";

        /// <summary>
        /// 金蝶下推的单据类型Id
        /// </summary>
        protected override string SourceFormId => "PRD_PPBOM";

        /// <summary>
        /// 构建推送通用类
        /// </summary>
        protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
        {
            // Each call yields a fresh handle that writes through the repository's context.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }


        #region 内部类

        /// <summary>
        /// 内部通用下推类
        /// </summary>
        private class InnerPushQuery(IServiceProvider serviceProvider, SqlSugar.ISqlSugarClient context) : StkOutStockPushHandle(serviceProvider, context)
        {
            /// <summary>
            /// K3Cloud服务
            /// </summary>
            protected K3CloudInterface K3CloudInterface { get; } = serviceProvider.GetService<K3CloudInterface>()!;
            /// <summary>
            /// The handle works with this one bill type code in place of the base list.
            /// </summary>
            protected override List<string> QueryBillTypes => ["SCLLBLD"];//单据类型

            /// <summary>
            /// 更新标记
            /// </summary>
            public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                // Base bookkeeping happens before the success check, so it covers failed pushes
                // too.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                if (esSyncPushResult.IsSuccess is false)
                {
                    return;
                }
                // The K3Cloud query below filters on the target bill number and aliases the
                // entry-level keys to FEntryID and FEntrySeq, which the loop reads. The local bill
                // is loaded by the id of this first item's bill.
                var firstLocalObject = localObjects.First();

                //获取推送后的金蝶单据数据
                var billList = await K3CloudInterface.GetK3CloudClient()
                                        .QueryBillData(new QueryBillParam
                                        {
                                            FormId = "PRD_FeedMtrl",
                                            FieldKeys = { "FID", "FBillNo", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq" },
                                            Filters = { new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo) }
                                        });

                //更新ES单据数据
                var stkOutStock = await Context.Queryable<StkOutStock>()
                                              .Includes(u => u.Entries)
                                              .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // Linking the header to its K3Cloud counterpart: target id and bill number come
                // straight from the push result.
                stkOutStock.EsId = esSyncPushResult.TargetId;
                stkOutStock.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(stkOutStock)
                             .ExecuteCommandAsync();
                //更新ES单据行记录数据
                foreach (var entry in stkOutStock.Entries)
                {
                    // Matching is by sequence. For example, a row with FEntrySeq 3 updates the
                    // entry whose Seq is 3, and a local entry with no such row is skipped.
                    var billEntry = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (billEntry != null)
                    {
                        // A null FEntryID is stored as an empty string rather than null.
                        entry.EsEntryId = billEntry["FEntryID"]?.ToString() ?? "";
                    }
                }
                // Header and entries are saved by two separate update calls.
                await Context.Updateable(stkOutStock.Entries)
                       .ExecuteCommandAsync();
            }
        }

        #endregion

    }
}
