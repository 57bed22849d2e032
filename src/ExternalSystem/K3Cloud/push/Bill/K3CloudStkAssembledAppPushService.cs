/*
 * Pushes local assembly and disassembly bills to Kingdee Cloud and writes the resulting target
 * identifiers back to the local records. The push service builds the outgoing payload: it sets the
 * affair type from the bill type and adds one sub-entity row per local sub-entry. The nested
 * handler queries only the two bill types and, after a successful push, reads the created bill
 * back by its number. It then stores the target IDs on the local header and its entries.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity.Stk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 金蝶云星空推送服务类【组装拆卸】
/// </summary>
[Injection(Named = "K3Cloud:StkAssembledApp")]
public class K3CloudStkAssembledAppPushService : K3CloudBasePushService<StkAssembledAppPushData>
{
    /// <summary>
    /// 构造函数，创建实例
    /// </summary>
    /// <param name="scopeFactory">依赖注入范围服务工厂对象</param>
    /// <param name="serviceProvider">服务提供器</param>
    public K3CloudStkAssembledAppPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 获取推送查询处理器
    /// </summary>
    /// <returns></returns>
    protected override BasePushHandle<StkAssembledAppPushData> GetPushQuery()
    {
        // A new handler is created on each call, sharing the service provider and the repository's
        // database context so that its queries and updates go through the same connection
        // settings.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    /// <summary>
    /// 接口配置的单据类型编号
    /// </summary>
    protected override string RuleId => "";

    /// <summary>
    /// 用金蝶云星空远程对接的单据标识 如STK_MisDelivery/SAL_RETURNNOTICE
    /// </summary>
    protected override string SourceFormId => "";

    /// <summary>
    /// 在推送前时执行单据汇总
    /// </summary>
    protected override bool IsSumQtyToBeforePush => false;

    /// <summary>
    /// 是否自动审核单据
    /// </summary>
    protected override bool IsAutoAudit => false;

    /// <summary>
    /// 在设置推送对象后
    /// </summary>
    /// <param name="pushSetting">同步数据推送配置对象</param>
    /// <param name="localObject">本地的数据对象</param>
    /// <param name="pushObject">要推送到目标系统的数据对象</param>
    /// <returns></returns>
    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkAssembledAppPushData localObject, Dictionary<string, object> pushObject)
    {
        // The base builds the common push object first, so the assignments below add to or
        // overwrite its keys rather than being replaced by it.
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // Only the two queried bill types get an affair type; any other type leaves whatever the
        // base set.
        if (localObject.Bill.BillType == "ZZD")
        {
            // 生产组装
            pushObject["FAffairType"] = "Assembly";
        }

        if (localObject.Bill.BillType == "CXD")
        {
            // 售后拆卸
            pushObject["FAffairType"] = "Dassembly";
        }

        // 添加物料分录
        JArray entries = [];


        // Each sub-entry becomes one row, so an empty sub-entry list still sends an empty array
        // for the sub-entity key.
        foreach (var subEntry in localObject.Entry.SubEntries)
        {
            // The warehouse number keeps only the text before the first hyphen, so "A01-03" is
            // sent as "A01", and a value without a hyphen is sent whole.
            var entryObj = new JObject()
            {
                // 副物料
                ["FMaterialIDSETY"] = new JObject
                {
                    ["FNumber"] = subEntry.Material.Number,
                },
                // 数量
                ["FQtySETY"] = subEntry.Qty,
                // 仓库
                ["FStockIDSETY"] = new JObject
                {
                    ["FNumber"] = subEntry.WhArea.Number.Split("-")[0],
                },
                // 货主
                ["FOwnerIDSETY"] = new JObject
                {
                    ["FNumber"] = subEntry.Owner.Number,
                }
            };

            // Cost proportion is added only for disassembly bills, which means assembly rows omit
            // the field entirely.
            if (localObject.Bill.BillType == "CXD")
            {
                // 成本比例
                entryObj["FCostProportion"] = subEntry.CostSplitRatio;
            }

            entries.Add(entryObj);
        }

        // Assigned after the loop, so it replaces any sub-entity value the base may have placed
        // under this key.
        pushObject["[FEntity].FSubEntity"] = entries;
    }

    /// <summary>
    /// 内部推送查询处理器
    /// </summary>
    private class InnerPushQuery : StkAssembledAppPushHandle
    {
        /// <summary>
        /// 金蝶云星空对接接口
        /// </summary>
        protected K3CloudInterface K3CloudInterface { get; }

        /// <summary>
        /// 构造函数，创建实例
        /// </summary>
        /// <param name="serviceProvider">服务提供器</param>
        /// <param name="context">SqlSugar 上下文</param>
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            // The interface is resolved once per handler instance and reused for every write-back
            // it performs.
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// 查询单据类型
        /// </summary>
        /// <returns></returns>
        protected override List<string> QueryBillTypes => ["ZZD", "CXD"];

        /// <summary>
        /// 修改单据推送标识
        /// </summary>
        /// <param name="localObjects">本地数据对象集合</param>
        /// <param name="esSyncPushResult">推送操作结果对象</param>
        /// <param name="isByLastPushTime">是否按最近一次时间推送</param>
        /// <returns>异步操作任务</returns>
        public override async Task UpdateFlag(List<StkAssembledAppPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            // The base flag update runs regardless of the outcome, and the write-back below
            // follows it only when the push succeeded.
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // 推送成功，回写云星空参数
            if (esSyncPushResult.IsSuccess)
            {
                // Only the first local object's bill is written back, so the batch is treated as a
                // single bill, and First throws if the list is empty.
                var firstLocalObject = localObjects.First();

                // 获取来源单据信息【返回字段中的FID是关键，用于更新 SourceId】
                var queryResult = await K3CloudInterface.GetK3CloudClient()
                    .QueryBillData(new QueryBillParam
                    {
                        FormId = "STK_AssembledApp",
                        FieldKeys = ["FID", "FBillNo",
                            "FEntity_FEntryID AS FEntryID",
                            "FEntity_FSeq AS FEntrySeq"],
                        Filters =
                        [
                            new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                        ]
                    });

                // 更新本地单据的 EsBillNo 和 EsId
                var bill = await Context.Queryable<StkAssembledApp>()
                    .Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);

                // The header IDs come from the push result, while the query above is used only to
                // map entry IDs.
                bill.EsId = esSyncPushResult.TargetId;
                bill.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(bill).ExecuteCommandAsync();

                // 更新分录外键
                foreach (var entry in bill.Entries)
                {
                    // Local entries are matched to target rows by sequence number, so an entry at
                    // Seq 2 takes the FEntryID of the row whose FEntrySeq is 2.
                    var entryResult = queryResult.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    // Entries without a matching row keep their existing EsEntryId, and a null
                    // entry ID is stored as an empty string.
                    if (entryResult != null)
                        entry.EsEntryId = entryResult["FEntryID"]?.ToString() ?? "";
                }

                // Entries are saved in a separate update after the header, so the header changes
                // are already written when this runs.
                await Context.Updateable(bill.Entries).ExecuteCommandAsync();
            }
        }
    }
}
