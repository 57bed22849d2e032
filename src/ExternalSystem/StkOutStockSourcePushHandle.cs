/*
 * Selects approved, unpushed or failed outbound stock documents of the bill types a subclass
 * names, skipping any tied to a manually closed notice, and turns the fully handed over entries of
 * their source notices into push items. Each item carries its notice, the notice entry and a
 * linked stock document. After a push, UpdateFlag marks the source notices and the stock document
 * Y on success or F on failure.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

public abstract class StkOutStockSourcePushHandle : BasePushHandle<StkOutStockPushData>
{
    protected StkOutStockSourcePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {

    }

    /// <summary>
    /// Bill types supplied by the subclass; only stock documents whose BillType appears here are
    /// considered.
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    public override async Task<List<StkOutStockPushData>?> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string>? queryBillNos = null)
    {
        // Ids of manually closed notices; the stock query below drops any document with an entry
        // sourced from one of them.
        var invalidSrcBillIds = await Context.Queryable<StkOutNotice>()
                                                .Where(n => n.Status == StkOutNoticeStatus.ManualClose)
                                                .Select(n => n.Id)
                                                .ToListAsync();

        // The two time bounds are checked separately, each against either date, so ApproveTime may
        // meet the begin bound while InNoticeFinishDate meets the end bound.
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


        // Distinct ids of the notices the loaded entries come from; entries without a source id or
        // from another source kind are ignored.
        var outNoticeIds = outStockList.SelectMany(u => u.Entries.Where(p => p.SrcBillId != null && p.SrcBillKey == nameof(StkOutNotice)).Select(p => p.SrcBillId)).Distinct().ToList();

        List<StkOutNotice> stkOutNotices;

        // With no referenced notice, no query runs and the result is empty.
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

        // An entry is pushed only when fully handed over: OutQty 5 with HandoverQty 5 qualifies,
        // HandoverQty 3 does not, and OutQty 0 never does.
        var res = stkOutNotices.SelectMany(u => u.Entries.Where(t => t.OutQty > 0 && t.HandoverQty == t.OutQty).Select(p => new StkOutStockPushData
        {
            OutNotice = u,
            OutNoticeEntry = p
        })).ToList();
        foreach (var item in res)
        {
            // The link to the stock document goes through entries whose SrcBillNo equals the
            // notice's bill number.
            var stkReceiveEntry = outStockList.SelectMany(u => u.Entries.Where(t => t.SrcBillNo == item.OutNotice.BillNo)).ToList();
            var outStock = outStockList.FirstOrDefault(u => u.Id == stkReceiveEntry.FirstOrDefault()?.Id);
            item.BillNo = outStock.BillNo;
            item.BillId = outStock.Id.ToString() ?? "";
            item.Bill = outStock;
        }
        return res;
    }
    /// <summary>
    /// Reads only the first item, so the list must not be empty.
    /// </summary>
    public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        var firstLocalObjects = localObjects[0];

        var outStockEntries = await Context.Queryable<StkOutStockEntry>().Where(t => t.Id == Convert.ToInt64(firstLocalObjects.BillId) && t.SrcBillKey == nameof(StkOutNotice)).ToListAsync();
        // These notice ids receive the same flag as the stock document.
        var ids = outStockEntries.Select(t => t.SrcBillId).Distinct().ToList();

        await Context.Updateable<StkOutNotice>()
                        .SetColumns(u => new StkOutNotice
                        {
                            PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Y : PushFlag.F
                        })
                        .Where(u => ids.Contains(u.Id))
                        .ExecuteCommandAsync();

        await Context.Updateable<StkOutStock>()
                        .SetColumns(u => new StkOutStock
                        {
                            PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Y : PushFlag.F
                        })
                        .Where(u => u.BillNo == firstLocalObjects.BillNo)
                        .ExecuteCommandAsync();
    }
}
