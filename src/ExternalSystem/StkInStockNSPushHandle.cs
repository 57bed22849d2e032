/*
 * Collects approved inbound stock bills that still wait to be pushed and flattens them into one
 * push record per bill entry. Subclasses only decide which bill types apply. QueryLocalObject
 * loads the bills with their navigation data. It then batch-loads the source inbound notices,
 * receiving documents, creator users, employees and notice warehouse areas, and joins them to each
 * entry in memory. UpdateFlag runs after a push and writes the success or failure flag back by
 * bill number, which decides whether QueryLocalObject picks the bill up again.
 */
using Admin.NET.Core;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 入库单推送逻辑
/// </summary>
public abstract class StkInStockNSPushHandle : BasePushHandle<StkInStockPushData>
{
    protected StkInStockNSPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {
    }

    /// <summary>
    /// 单据类型集合
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    /// <summary>
    /// 查询本地业务对象数据
    /// </summary>
    /// <param name="queryBeginTime">查询开始时间</param>
    /// <param name="queryEndTime">查询结束时间</param>
    /// <param name="queryBillNos">查询单据编码</param>
    /// <returns></returns>
    public override async Task<List<StkInStockPushData>> QueryLocalObject(
        DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null,
        IList<string>? queryBillNos = null
    )
    {
        // A bill meets a time bound if either its approval time or its notice finish date
        // satisfies it. For example, with a begin time of 10:00, a bill approved at 09:00 whose
        // notice finished at 11:00 is still included. The bill-number filter applies only to a
        // non-empty list, so null or empty means no restriction.
        var head = await Context.Queryable<StkInStock>()
            .IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.批准)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.未推送 || u.PushFlag == PushFlag.推送失败)
            .WhereIF(queryBillNos != null && queryBillNos.Count > 0, u => queryBillNos.Contains(u.BillNo))
            .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime || u.InNoticeFinishDate >= queryBeginTime)
            .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime || u.InNoticeFinishDate <= queryEndTime)
            .ToListAsync();

        // Only entries whose source key is StkInNotice count here, and duplicates are removed so
        // each notice is loaded once.
        var inNoticeIds = head.SelectMany(u => u.Entries.Where(p => p.SrcBillId != null && p.SrcBillKey == "StkInNotice").Select(p => p.SrcBillId)).Distinct().ToList();

        // Skips the database round trip when no entry points at a notice; the empty list makes
        // later lookups return null.
        var inNoticeList = inNoticeIds.Count == 0
            ? new List<StkInNotice>()
            : await Context.Queryable<StkInNotice>()
                .Includes(u => u.Entries)
                .Where(u => inNoticeIds.Contains(u.Id))
                .ToListAsync();

        // Same collection as for notices, but restricted to entries sourced from StkReceive.
        var receiveIds = head.SelectMany(u => u.Entries.Where(p => p.SrcBillId != null && p.SrcBillKey == "StkReceive").Select(p => p.SrcBillId)).Distinct().ToList();

        var receiveList = receiveIds.Count == 0
            ? new List<StkReceive>()
            : await Context.Queryable<StkReceive>()
                .Includes(u => u.Entries)
                .Where(u => receiveIds.Contains(u.Id))
                .ToListAsync();

        // Notices reached via receiving documents are loaded as well and added to the directly
        // found inbound notices, so both source kinds can occur in one batch.
        if (receiveList.Count > 0)
        {
            // 收料单情况下，收料单的源单不一定是生产产品入库通知单，可能是其它类型源单
            inNoticeIds = receiveList.SelectMany(u => u.Entries.Where(p => p.SrcBillId != null && p.SrcBillKey == "StkInNotice").Select(p => p.SrcBillId)).Distinct().Where(id => !inNoticeList.Any(n => n.Id == id)).ToList();
            // Ids already present in inNoticeList were filtered out just above, so the
            // concatenated list holds each notice once.
            inNoticeList = inNoticeIds.Count == 0
                ? inNoticeList
                : inNoticeList.Concat(await Context.Queryable<StkInNotice>()
                    .Includes(u => u.Entries)
                    .Where(u => inNoticeIds.Contains(u.Id))
                    .ToListAsync()).ToList();
        }

        // Both lookups use the same distinct creator ids. Users are later matched by Id and
        // employees by BindUserId.
        var createUsers = await QueryUserList(head.Where(u => u.CreateUserId != null).Select(p => p.CreateUserId!.Value).Distinct().ToList());
        var createUsersEmp = await QueryEmployeeList(head.Where(u => u.CreateUserId != null).Select(p => p.CreateUserId!.Value).Distinct().ToList());

        // Warehouse areas are gathered from every entry of every loaded notice, so
        // InNoticeEntry_WhArea is resolved without a query per entry.
        var inNoticeWhAreaIds = inNoticeList.SelectMany(u => u.Entries).Select(p => p.WhAreaId).Distinct().ToList();
        var inNoticeWhAreaList = inNoticeWhAreaIds.Count == 0
            ? new List<BdWhArea>()
            : await Context.Queryable<BdWhArea>()
                .Where(u => inNoticeWhAreaIds.Contains(u.Id))
                .ToListAsync();

        // Produces one record per entry, so a bill with three entries yields three records that
        // share the same bill-level fields.
        return head.SelectMany(u =>
        {
            return u.Entries.Select(p =>
            {
                var inNotice = inNoticeList.FirstOrDefault(o => o.Id == p.SrcBillId);

                // The notice entry is matched by entry id alone across all loaded notices,
                // independent of the notice found on the previous line.
                var inNoticeEntry = inNoticeList.SelectMany(o => o.Entries).FirstOrDefault(o => o.EntryId == p.SrcBillEntryId);

                var receive = receiveList.FirstOrDefault(o => o.Id == p.SrcBillId);

                var receiveEntry = receiveList.SelectMany(o => o.Entries).FirstOrDefault(o => o.EntryId == p.SrcBillEntryId);

                // When the entry came from a receiving document, the notice is taken from that
                // document's own source bill id instead.
                if (inNotice is null && receiveEntry != null)
                {
                    // 情况一： 收料单的源单不一定是生产产品入库通知单，可能是其它类型源单
                    inNotice = inNoticeList.FirstOrDefault(o => o.Id == receiveEntry.SrcBillId);
                }

                // Likewise, the notice entry falls back to the receiving entry's source entry id,
                // so an entry → receive → notice chain still fills InNoticeEntry.
                if (inNoticeEntry is null && receiveEntry != null)
                {
                    // 情况二： 收料单的源单是其它类型源单，收料单调入库单时，根据收料单源头单据生产产品入库通知单
                    inNoticeEntry = inNoticeList.SelectMany(o => o.Entries).FirstOrDefault(o => o.EntryId == receiveEntry.SrcBillEntryId);
                }

                // Bill-level navigations come from the bill loaded with IncludeNavCol. The creator
                // user, employee and warehouse area stay null when no match was loaded.
                return new StkInStockPushData
                {
                    BillId = u.Id.ToString() ?? "",
                    BillNo = u.BillNo,
                    CreateUser = createUsers.FirstOrDefault(o => o.Id == u.CreateUserId),

                    Bill = u,
                    Bill_Warehouse = u.Warehouse,
                    Bill_Department = u.Department,
                    Bill_NewDepartment = u.StockDepartment,
                    Bill_Supplier = u.Supplier,
                    Bill_Customer = u.Customer,
                    Bill_Employee = createUsersEmp.FirstOrDefault(o => o.BindUserId == u.CreateUserId),
                    Entry = p,
                    Entry_Material = p.Material,
                    Entry_BatchFile = p.BatchFile,
                    Entry_SrcWhArea = p.SrcWhArea,
                    Entry_SrcWhLoc = p.SrcWhLoc,
                    Entry_DestWhArea = p.DestWhArea,
                    Entry_DestWhLoc = p.DestWhLoc,
                    Entry_Unit = p.Unit,
                    Entry_Container = p.Container,
                    Entry_Owner = p.Owner,
                    Entry_AuxPropValue = p.AuxPropValue,

                    InNotice = inNotice,
                    InNoticeEntry = inNoticeEntry,
                    Receive = receive,
                    ReceiveEntry = receiveEntry,
                    InNoticeEntry_WhArea = inNoticeWhAreaList.FirstOrDefault(o => o.Id == inNoticeEntry?.WhAreaId),
                };
            });
        }).ToList();
    }

    /// <summary>
    /// 更新本地对象推送标志
    /// </summary>
    /// <param name="localObjects">本地业务对象数据集合</param>
    /// <param name="esSyncPushResult">ES同步推送结果实体</param>
    /// <param name="isByLastPushTime">是否按最后推送时间更新</param>
    /// <returns></returns>
    public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        // Only the first item's bill number is used, and an empty list makes the indexer throw
        // ArgumentOutOfRangeException.
        var firstLocalObjects = localObjects[0];

        // Success sets 推送成功, which drops the bill out of QueryLocalObject's filter. Failure sets
        // 推送失败, so the bill is selected again on the next query. Every row with that bill number
        // is updated.
        await Context.Updateable<StkInStock>()
            .SetColumns(u => new StkInStock() { PushFlag = esSyncPushResult.IsSuccess ? PushFlag.推送成功 : PushFlag.推送失败 })
            .Where(u => u.BillNo == firstLocalObjects.BillNo)
            .ExecuteCommandAsync();
    }
}
