/*
 * Pushes local outbound-stock data to K3Cloud as a PUR_MRB document through the
 * PUR_ReceiveBill-PUR_MRB rule. It is registered under K3Cloud:PurReceiveBill_PurMRB, and the
 * created document is submitted and audited automatically. Only local bills of type SHTLCKD are
 * selected. AfterSetPushObject builds the outgoing fields from the local entry and takes the
 * upstream ids from the object's OutNotice data instead of querying tables. After a successful
 * push, InnerPushQuery.UpdateFlag reads the created PUR_MRB back by bill number and stores its ids
 * on the local bill and its entries.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill
{
    /// <summary>
    /// 【K3Cloud】来料不良返工（外购入库单）
    /// </summary>
    [Injection(Named = "K3Cloud:PurReceiveBill_PurMRB")]
    public class K3CloudPurReceiveBillPurMRBPushServer : K3CloudBasePushService<StkOutStockPushData>
    {
        /// <summary>
        /// Adds no state of its own; both arguments are handed to the base push service.
        /// </summary>
        public K3CloudPurReceiveBillPurMRBPushServer(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
        {
            // Each call creates a fresh handle over the repository's context, so its reads and
            // writes use that same context.
            return new InnerPushQuery(ServiceProvider, this.Rep.Context);
        }
        /// <summary>
        /// 推单规则ID
        /// </summary>
        protected override string RuleId => "PUR_ReceiveBill-PUR_MRB";
        /// <summary>
        /// 源单单据格式
        /// </summary>
        protected override string SourceFormId => "PUR_ReceiveBill";
        /// <summary>
        /// 推单前是否按单据体合并单据
        /// </summary>
        protected override bool IsSumQtyToBeforePush => false;
        /// <summary>
        /// 是否自动审核单据
        /// </summary>
        protected override bool IsAutoAudit => true;
        /// <summary>
        /// 是否在自动审核时同时提交单据
        /// </summary>
        protected override bool IsAutoAuditToSubmit => true;

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkOutStockPushData localObject, Dictionary<string, object> pushObject)
        {
            // Base mapping runs first, and every key set below overrides whatever the base
            // assigned.
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);

            // The date is the time of the push, and the reason number is sent empty. Further down,
            // the upstream bill and entry ids come from OutNotice and OutNoticeEntry, and ?. sends
            // null when either is absent.
            pushObject["FDate"] = DateTime.Now;
            pushObject["FMRREASON.FNumber"] = "";
            // 验退单物料
            pushObject[$"[FPURMRBENTRY].FMATERIALID.FNumber"] = localObject.Entry_Material.EsNumber;
            // 验退单仓库
            pushObject[$"[FPURMRBENTRY].FSTOCKID.FNumber"] = localObject.Entry_DestWhArea.EsNumber;
            // 验退单仓位
            pushObject["[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"] = localObject.Entry_DestWhLoc.EsId;
            // 验退单实退数量
            pushObject["[FPURMRBENTRY].FRMREALQTY"] = localObject.Entry.Qty;
            // 验退单批号
            pushObject["[FPURMRBENTRY].FLot.FNumber"] = localObject.Entry.BatchNo;
            // 验退单生产日期
            pushObject["[FPURMRBENTRY].FProduceDate"] = localObject.Entry.ProduceDate;
            // 验退单失效日期
            pushObject["[FPURMRBENTRY].FEXPIRYDATE"] = localObject.Entry.ExpiryDate;
            // 上游单据内码
            pushObject["[FPURMRBENTRY]._SourceBillId_"] = localObject.OutNotice?.EsId;
            // 上游单据分录内码
            pushObject["[FPURMRBENTRY]._SourceBillEntryId_"] = localObject.OutNoticeEntry?.EsEntryId;
        }

        /// <summary>
        /// 内部推单查询类
        /// </summary>
        private class InnerPushQuery : StkOutStockPushHandle
        {
            /// <summary>
            /// 金蝶云星空接口
            /// </summary>
            protected K3CloudInterface K3CloudInterface { get; }
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
                // GetService yields null if K3CloudInterface is not registered, and that only
                // fails once UpdateFlag queries the remote system.
                this.K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }
            /// <inheritdoc/>
            protected override List<string> QueryBillTypes => new List<string>() { "SHTLCKD" };
            /// <inheritdoc/>
            public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                // The base update runs whether or not the push succeeded; only the id link-back
                // below depends on success.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

                if (!esSyncPushResult.IsSuccess)
                {
                    // 不成功不需要处理关联关系
                    return;
                }

                // 获取本地推送实体对象
                var firstLocalObject = localObjects.First();
                // 获取远程实体对象
                var billList = await this.K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                {
                    FormId = "PUR_MRB",
                    FieldKeys = ["FID", "FBillNo", "FPURMRBENTRY_FEntryID AS FEntryID", "FPURMRBENTRY_FSEQ AS FEntrySeq"],
                    Filters = [
                      new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                   ]
                });

                // 更新本地暂存
                var stkOutStock = await Context.Queryable<StkOutStock>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // 更新关联单据
                stkOutStock.EsId = esSyncPushResult.TargetId;
                // Only the first local object's bill is reloaded, so all objects in the call are
                // taken as lines of that one bill, and First() throws on an empty list.
                stkOutStock.EsBillNo = esSyncPushResult.TargetBillNo;
                // The header is persisted before the entries, so the remote bill link survives
                // even if the entry update fails.
                await Context.Updateable(stkOutStock).ExecuteCommandAsync();

                foreach (var entry in stkOutStock.Entries)
                {
                    // Local Seq is matched against the remote FPURMRBENTRY_FSEQ. For example, Seq
                    // 3 pairs with the row whose FEntrySeq is 3, and a null sequence converts to
                    // 0.
                    var remoteEntry = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (remoteEntry != null)
                    {
                        // A missing FEntryID value becomes an empty string, and unmatched entries
                        // keep their previous EsEntryId.
                        entry.EsEntryId = remoteEntry["FEntryID"]?.ToString() ?? "";
                    }
                }
                // Every entry is saved in one update, changed or not.
                await Context.Updateable(stkOutStock.Entries).ExecuteCommandAsync();
            }
        }
    }
}
