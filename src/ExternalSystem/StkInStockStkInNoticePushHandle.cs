/*
 * Pushes approved inbound documents of the subclass's bill types that are unpushed or failed,
 * skipping any with an entry sourced from a 弃审 notice, as one item per entry of the notices they
 * came from. Notices are found only through inbound entries whose SrcBillKey names StkInNotice,
 * and each item is linked back to its inbound document by matching SrcBillNo to the notice's
 * BillNo. UpdateFlag uses the first item's BillId, the notice id, to pick the inbound documents
 * and write the push result.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 入库单推送
/// </summary>
public abstract class StkInStockStkInNoticePushHandle : BasePushHandle<StkInStockPushData>
{
    /// <summary>
    /// 查询单据类型
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    protected StkInStockStkInNoticePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {
    }

    public override async Task<List<StkInStockPushData>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        // Ids of notices whose DocumentStatus is 弃审. An inbound document with any entry sourced from
        // one of these is skipped. Unlike the receipt-based handler, goods receipts are not
        // checked.
        var invalidSrcBillIds1 = await Context.Queryable<StkInNotice>().Where(n=>n.DocumentStatus==DocumentStatus.弃审).Select(n=>n.Id).ToListAsync();
        // Same status, type, push-flag and optional bill-number and time filters as the
        // receipt-based handler; a time bound passes on either ApproveTime or InNoticeFinishDate.
        var query = Context.Queryable<StkInStock>()
            .IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.审核)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.未推送 || u.PushFlag == PushFlag.推送失败)
             .WhereIF(queryBillNos != null&&queryBillNos.Count>0, u =>queryBillNos.Contains(u.BillNo))
             .WhereIF(queryBeginTime.HasValue, u => u.ApproveTime >= queryBeginTime || u.InNoticeFinishDate >= queryBeginTime)
            .WhereIF(queryEndTime.HasValue, u => u.ApproveTime <= queryEndTime || u.InNoticeFinishDate <= queryEndTime)
            .Where(u => !u.Entries.Any(e => invalidSrcBillIds1.Contains(e.SrcBillId.Value)))
            ;
        var list = await query.ToListAsync();
        
        var inNoticeIds = list.SelectMany(u =>u.Entries.Where(p=>p.SrcBillId.HasValue&&p.SrcBillKey==nameof(StkInNotice)).Select(p=>p.SrcBillId)).Distinct().ToList();
        
        var inNoticeList = inNoticeIds.Count == 0
            ? new List<StkInNotice>()
            : await Context.Queryable<StkInNotice>().Includes(u => u.Entries).Where(u => inNoticeIds.Contains(u.Id)).ToListAsync();
        
        // Every notice entry becomes an item, with no ReceiveQty filter; BillNo starts as the
        // notice's and is overwritten in the loop by the inbound document's BillNo.
        var targetList = inNoticeList.SelectMany(u => u.Entries.Select(p => new StkInStockPushData
        {
            InNotice = u, InNoticeEntry = p,BillNo=u.BillNo,BillId = u.Id.ToString() ?? ""
        })).ToList();
        
        foreach (var item in targetList)
        {
            // Matches on SrcBillNo alone, with no goods receipt path.
            var stkReceiveEntry =list.SelectMany(u => u.Entries.Where(t =>t.SrcBillNo == item.InNotice.BillNo)).ToList();
            var bill= list.FirstOrDefault(u => u.Id == stkReceiveEntry.FirstOrDefault()?.Id);
            item.BillNo = bill.BillNo;
            // The matched inbound document travels with the item in Bill.
            item.Bill = bill;
        }

        return targetList;
    }

    public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        // Only the first item's BillId is read, so the list must be non-empty; 推送失败 keeps
        // documents eligible for the next query.
        var firstLocalObjects = localObjects[0];
        var stkReceiveEntry = await Context.Queryable<StkInStockEntry>()
            .Where(t=>t.SrcBillId ==Convert.ToInt64(firstLocalObjects.BillId)).ToListAsync();
        var ids = stkReceiveEntry.Select(t => t.Id).Distinct().ToList();
        await Context.Updateable<StkInStock>()
            .SetColumns(u => new StkInStock()
            {
                PushFlag = esSyncPushResult.IsSuccess ? PushFlag.推送成功 : PushFlag.推送失败
            })
            .Where(u => ids.Contains(u.Id)).ExecuteCommandAsync();
    }
}
