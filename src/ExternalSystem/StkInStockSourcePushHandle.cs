/*
 * Selects approved inbound documents of the subclass's bill types that are unpushed or failed,
 * skipping any with an entry sourced from an unpushed goods receipt or a 弃审 notice, and turns them
 * into push items, one per entry of their inbound notices. Notices are found from the inbound
 * entries directly, or, when none are found, through the goods receipts those entries came from.
 * Each item carries an inbound BillNo and the notice id as BillId. UpdateFlag reads the first
 * item's BillId and writes the push result to PushFlag.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// Subclasses choose which inbound BillType values are handled through QueryBillTypes; querying and
/// flag updating are shared.
/// </summary>
public abstract class StkInStockSourcePushHandle : BasePushHandle<StkInStockPushData>
{
    /// <summary>
    /// 查询单据类型
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    protected StkInStockSourcePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {
    }

    public override async Task<List<StkInStockPushData>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        // Ids of goods receipts not yet pushed successfully; an inbound document with an entry
        // sourced from one of them is held back until that receipt's PushFlag is 推送成功.
        var invalidSrcBillIds = await Context.Queryable<StkReceive>().Where(n =>n.PushFlag!=PushFlag.推送成功).Select(n=>n.Id).ToListAsync();
        // Ids of notices whose DocumentStatus is 弃审. An entry sourced from one of these also excludes
        // its inbound document.
        var invalidSrcBillIds1 = await Context.Queryable<StkInNotice>().Where(n=>n.DocumentStatus==DocumentStatus.弃审).Select(n=>n.Id).ToListAsync();
        
        // Optional filters apply only when given; a time bound passes if either ApproveTime or
        // InNoticeFinishDate meets it, so with begin time T a document approved before T but with
        // InNoticeFinishDate after T is still included.
        var query = Context.Queryable<StkInStock>()
            .IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.审核)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.未推送 || u.PushFlag == PushFlag.推送失败)
            .WhereIF(queryBillNos != null&&queryBillNos.Count>0, u =>queryBillNos.Contains(u.BillNo))
            .WhereIF(queryBeginTime.HasValue, u => u.ApproveTime >= queryBeginTime || u.InNoticeFinishDate >= queryBeginTime)
            .WhereIF(queryEndTime.HasValue, u => u.ApproveTime <= queryEndTime || u.InNoticeFinishDate <= queryEndTime)
            .Where(u => !u.Entries.Any(e => invalidSrcBillIds.Contains(e.SrcBillId.Value)))
            .Where(u => !u.Entries.Any(e => invalidSrcBillIds1.Contains(e.SrcBillId.Value)))
            ;
        var list = await query.ToListAsync();
        
        // Only entries whose SrcBillKey names StkInNotice count as direct notice sources; the
        // empty check below skips the database call when there are none.
        var inNoticeIds = list.SelectMany(u =>u.Entries.Where(p=>p.SrcBillId.HasValue&&p.SrcBillKey==nameof(StkInNotice)).Select(p=>p.SrcBillId)).Distinct().ToList();
        
        var inNoticeList = inNoticeIds.Count == 0
            ? new List<StkInNotice>()
            : await Context.Queryable<StkInNotice>().Includes(u => u.Entries).Where(u => inNoticeIds.Contains(u.Id)).ToListAsync();
        
        var receiveIds = list.SelectMany(u => u.Entries.Where(p => p.SrcBillId.HasValue && p.SrcBillKey == nameof(StkReceive)).Select(p => p.SrcBillId)).Distinct().ToList();
        var receiveList = receiveIds.Count == 0
            ? new List<StkReceive>()
            : await Context.Queryable<StkReceive>().Includes(u => u.Entries).Where(u => receiveIds.Contains(u.Id)).ToListAsync();
        
        // 查不到生产入库通知单时改成根据收货通知单 查询收货锁库单
        if (inNoticeList.Count == 0&&receiveList.Count>0)
        {
            // Replaces the empty notice list with the notices those receipts were made from, read
            // from the receipts' own entries.
            inNoticeIds = receiveList.SelectMany(u =>u.Entries.Where(p=>p.SrcBillId.HasValue&&p.SrcBillKey==nameof(StkInNotice)).Select(p=>p.SrcBillId)).Distinct().ToList();
            inNoticeList = inNoticeIds.Count == 0
                ? new List<StkInNotice>()
                : await Context.Queryable<StkInNotice>().Includes(u => u.Entries).Where(u => inNoticeIds.Contains(u.Id)).ToListAsync();
        }
        
        // Both base-class loaders get the same distinct creator ids; documents without
        // CreateUserId add none.
        await QueryUserList(list.Where(u => u.CreateUserId.HasValue).Select(p => p.CreateUserId.Value).Distinct().ToList());
        await QueryEmployeeList(list.Where(u => u.CreateUserId.HasValue).Select(p => p.CreateUserId.Value).Distinct().ToList());
        
        var inNoticeWhAreaIds= inNoticeList.SelectMany(u => u.Entries).Select(p=>p.WhAreaId).Distinct().ToList();
        var inNoticeWhAreaList = inNoticeWhAreaIds.Count == 0
            ? new List<BdWhArea>()
            : await Context.Queryable<BdWhArea>().Where(u => inNoticeWhAreaIds.Contains(u.Id)).ToListAsync();
        // One push item per notice entry with ReceiveQty above zero, so a notice whose entries
        // received 5, 0 and 2 gives two items.
        var targetList = inNoticeList.SelectMany(u => u.Entries.Where(t=>t is { ReceiveQty: > 0m }).Select(p => new StkInStockPushData
        {
            InNotice = u, InNoticeEntry = p,
        })).ToList();

        foreach (var item in targetList)
        {
            // Inbound entries are tied to the notice by SrcBillNo, not by id, directly or through
            // the goods receipt made from the notice.
            var stkReceiveEntry = list
                .SelectMany(u => u.Entries.Where(t =>
                    t.SrcBillNo == item.InNotice.BillNo || receiveList.Any(r => r.BillNo == t.SrcBillNo && r.Entries.Any(e => e.SrcBillNo == item.InNotice.BillNo)))).ToList();
            var bill = list.FirstOrDefault(u => u.Id == stkReceiveEntry.FirstOrDefault()?.Id);
            item.BillNo = bill.BillNo;
            // The notice id is stored as text and parsed back with Convert.ToInt64 in UpdateFlag.
            item.BillId = item.InNotice.Id.ToString() ?? "";
        }

        return targetList;
    }

    /// <summary>
    /// Only the first item's BillId is used, so the list must be non-empty; a failed result sets
    /// 推送失败, which QueryLocalObject still selects on its next run.
    /// </summary>
    public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        var firstLocalObjects = localObjects[0];
        // The inbound entries made from the notice, or from a goods receipt made from it.
        var receiveIds = await Context.Queryable<StkReceiveEntry>().Where(t => t.SrcBillId == Convert.ToInt64(firstLocalObjects.BillId)).Select(t => t.Id).ToListAsync();
        var stkReceiveEntry = await Context.Queryable<StkInStockEntry>()
            .Where(t=>t.SrcBillId ==Convert.ToInt64(firstLocalObjects.BillId) || receiveIds.Contains(t.SrcBillId ?? 0)).ToListAsync();
        var ids = stkReceiveEntry.Select(t => t.Id).Distinct().ToList();
        await Context.Updateable<StkInStock>()
            .SetColumns(u => new StkInStock()
            {
                PushFlag = esSyncPushResult.IsSuccess ? PushFlag.推送成功 : PushFlag.推送失败
            })
            .Where(u => ids.Contains(u.Id)).ExecuteCommandAsync();
    }
}
