/*
 * Collects audited stock count bills of the subclass's types that are not yet pushed or whose push
 * failed. It returns one push record per entry, with creator users looked up in one call. After a
 * push, UpdateFlag marks the whole bill Full or Failed. Failed bills are therefore queried again,
 * and Full ones are not.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 推送已审核的盘点单：子类以 QueryBillTypes 选择单据类型，每条分录一条推送数据；推送后按结果更新单据的推送标志
/// </summary>
public abstract class StkStockCountPushHandle : BasePushHandle<StkStockCountPushData>
{
    protected StkStockCountPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {
    }

    /// <summary>
    /// 查询的单据类型
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    /// <summary>
    /// The bill-number filter applies only when the list is non-null and non-empty. ApproveTime
    /// bounds are inclusive, and either may be left open.
    /// </summary>
    public override async Task<List<StkStockCountPushData>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        // 未推送与推送失败的单据
        var bills = await Context.Queryable<StkStockCount>().IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.Audit)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.No || u.PushFlag == PushFlag.Failed)
            .WhereIF(queryBillNos is { Count: > 0 }, u => queryBillNos.Contains(u.BillNo))
            .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime)
            .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime)
            .ToListAsync();
        var users = await QueryUserList(bills.Where(u => u.CreateUserId.HasValue).Select(u => u.CreateUserId.Value).Distinct().ToList());
        // Produces one record per entry, so a bill with no entries yields no records.
        return bills.SelectMany(u => u.Entries, (u, p) => ToPushData(u, p, users)).ToList();
    }

    public override async Task UpdateFlag(List<StkStockCountPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
        // 同一次推送的数据属于同一张单据
        var billNo = localObjects[0].BillNo;
        // localObjects must be non-empty, because the first record's bill number selects the rows.
        // Every row with that number gets the flag.
        await Context.Updateable<StkStockCount>()
            .SetColumns(u => new StkStockCount { PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Full : PushFlag.Failed })
            .Where(u => u.BillNo == billNo)
            .ExecuteCommandAsync();
    }
}
