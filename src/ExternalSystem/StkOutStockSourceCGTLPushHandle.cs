/*
 * Builds push data for approved outbound stock documents of the bill types a subclass names, and
 * records each push outcome. QueryLocalObject leaves out documents tied to manually closed
 * notices, loads the notices the remaining documents come from, and makes one item per notice
 * entry with a positive out quantity, linked back to a stock document. UpdateFlag then writes Y or
 * F to the source notices and to the stock document.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

public abstract class StkOutStockSourceCGTLPushHandle : BasePushHandle<StkOutStockPushData>
{
    protected StkOutStockSourceCGTLPushHandle(IServiceProvider serviceProvider,ISqlSugarClient context) : base(serviceProvider,context)
    {

    }

    /// <summary>
    /// Subclasses supply the bill types; a stock document is queried only when its BillType is in
    /// this list, so an empty list yields no documents.
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    public override async Task<List<StkOutStockPushData>?> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string>? queryBillNos = null)
    {
        // Holds the ids of every notice that is manually closed (void). Documents with an entry whose
        // source id is in this list are left out.
        var invalidSrcBillIds = await Context.Queryable<StkOutNotice>()
                                                .Where(n => n.Status == StkOutNoticeStatus.ManualClose)
                                                .Select(n => n.Id)
                                                .ToListAsync();

        // F is the flag UpdateFlag writes after a failed push, so failed documents are queried
        // again along with N ones. Each time bound passes if either date meets it: with begin time
        // T, a document approved before T whose notice finished after T is still included.
        var query = Context.Queryable<StkOutStock>()
                                 .IncludeNavCol()
                                 .Where(u => u.DocumentStatus == DocumentStatus.Approved)
                                 .Where(u => QueryBillTypes.Contains(u.BillType))
                                 .Where(u => u.PushFlag == PushFlag.N || u.PushFlag == PushFlag.F)
                                 .WhereIF(queryBillNos != null && queryBillNos.Count > 0, u => queryBillNos.Contains(u.BillNo))
                                 .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime || u.InNoticeFinishDate >= queryBeginTime)
                                 .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime || u.InNoticeFinishDate <= queryEndTime)
                                 .Where(u => !u.Entries.Any(e => invalidSrcBillIds.Contains(e.SrcBillId.Value)));
        var outStockList = await query.ToListAsync();


        // Keeps only entries that have a source id and whose source kind is a notice; Distinct
        // makes a notice referenced by several entries load once.
        var outNoticeIds = outStockList.SelectMany(u => u.Entries.Where(p => p.SrcBillId != null && p.SrcBillKey == nameof(StkOutNotice)).Select(p => p.SrcBillId)).Distinct().ToList();

        List<StkOutNotice> stkOutNotices;

        // When no entry references a notice, the notice query is skipped and the method returns an
        // empty list.
        if (outNoticeIds.Count == 0)
        {
            stkOutNotices = new();
        }
        else
        {
            stkOutNotices = await Context.Queryable<StkOutNotice>()
                                                     .Includes(u => u.Entries)
                                                     .Where(u => outNoticeIds.Contains(u.Id))
                                                     .ToListAsync();
        }

        // Items are made per notice entry, not per stock document: a notice with entries of OutQty
        // 5 and 0 gives one item.
        var res = stkOutNotices.SelectMany(u => u.Entries.Where(t => t.OutQty > 0).Select(p => new StkOutStockPushData
        {
            OutNotice = u,
            OutNoticeEntry = p
        })).ToList();
        // Each item is tied back to a stock document through the entries whose SrcBillNo equals
        // the notice's bill number, and copies that document's number, id and object.
        foreach (var item in res)
        {
            var stkReceiveEntry = outStockList.SelectMany(u => u.Entries.Where(t => t.SrcBillNo == item.OutNotice.BillNo)).ToList();
            var outStock = outStockList.FirstOrDefault(u => u.Id == stkReceiveEntry.FirstOrDefault()?.Id);
            item.BillNo = outStock.BillNo;
            item.BillId = outStock.Id.ToString() ?? "";
            item.Bill = outStock;
        }
        return res;
    }
    /// <summary>
    /// Only the first item is read, so the list must hold at least one; success writes Y and
    /// failure F to both tables.
    /// </summary>
    public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        var firstLocalObjects = localObjects[0];

        var outStockEntries = await Context.Queryable<StkOutStockEntry>().Where(t => t.Id == Convert.ToInt64(firstLocalObjects.BillId) && t.SrcBillKey == nameof(StkOutNotice)).ToListAsync();
        var ids = outStockEntries.Select(t => t.SrcBillId).Distinct().ToList();

        await Context.Updateable<StkOutNotice>()
                        .SetColumns(u => new StkOutNotice
                        {
                            PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Y : PushFlag.F
                        })
                        .Where(u => ids.Contains(u.Id))
                        .ExecuteCommandAsync();

        // Matched by bill number, so every stock document sharing that number gets the flag.
        await Context.Updateable<StkOutStock>()
                        .SetColumns(u => new StkOutStock
                        {
                            PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Y : PushFlag.F
                        })
                        .Where(u => u.BillNo == firstLocalObjects.BillNo)
                        .ExecuteCommandAsync();
    }
}
