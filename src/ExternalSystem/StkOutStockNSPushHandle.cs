/*
 * Collects approved outbound stock bills (status C) whose bill type is in the subclass's
 * QueryBillTypes and whose push flag is N or F. It turns them into one push record per bill entry,
 * each carrying the entry's linked outbound notice, the notice's warehouse area, the creator user
 * and the creator's employee. Related data is fetched in batches (notice ids, then area ids from
 * notice entries, then users and employees) and matched in memory. UpdateFlag then marks the
 * pushed bill E on success or F on failure, and F keeps it eligible for the next query.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Application.ExternalSystem.Dto;
using SqlSugar;
using Lanvirex.Core.Extension;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.ExternalSystem;

public abstract class StkOutStockNSPushHandle : BasePushHandle<StkOutStockPushData>
{
    /// <summary>
    /// Only bills whose BillType appears in this list are queried, so each subclass picks its own
    /// bill types.
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    protected StkOutStockNSPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
    {
    }

    /// <summary>
    /// Bill numbers filter only when the list is non-empty. Each time bound passes if either
    /// ApproveTime or InNoticeFinishDate meets it.
    /// </summary>
    public override async Task<List<StkOutStockPushData>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
       var source = await Context.Queryable<StkOutStock>().IncludeNavCol()
                .Where(u => u.DocumentStatus == DocumentStatus.C)
                .Where(u => QueryBillTypes.Contains(u.BillType))
                .Where(u => u.PushFlag == PushFlag.N || u.PushFlag == PushFlag.F)
                .WhereIF(queryBillNos != null && queryBillNos.Count > 0, u => queryBillNos.Contains(u.BillNo))
                .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime || u.InNoticeFinishDate >= queryBeginTime)
                .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime || u.InNoticeFinishDate <= queryEndTime)
                .ToListAsync();
        
        // Only entries with a source id and source key "StkOutNotice" count, and Distinct keeps
        // each notice from being fetched twice.
        var outNoticeIds = source.SelectMany(u => u.Entries.Where(p => p.SrcBillId != null && p.SrcBillKey=="StkOutNotice").Select(p => p.SrcBillId)).Distinct().ToList();
        
        // Skips the database round trip when no entry references a notice.
        var outNoticeList = outNoticeIds.Count == 0
            ? new List<StkOutNotice>()
            : await Context.Queryable<StkOutNotice>().Includes(u => u.Entries).Where(u => outNoticeIds.Contains(u.Id)).ToListAsync();
        
        var outNoticeWhAreaIds = outNoticeList.SelectMany(u => u.Entries).Select(p => p.WhAreaId).Distinct().ToList();
        var outNoticeWhAreaList = outNoticeWhAreaIds.Count == 0 ? new List<BdWhArea>()
            : await Context.Queryable<BdWhArea>().Where(u => outNoticeWhAreaIds.Contains(u.Id)).ToListAsync();

        // Users are matched by Id and employees by BindUserId, both against the bill's
        // CreateUserId.
        var createUsers = await QueryUserList(source.Where(u => u.CreateUserId != null).Select(p => p.CreateUserId!.Value).Distinct().ToList());
        var createUsersEmp = await QueryEmployeeList(source.Where(u => u.CreateUserId != null).Select(p => p.CreateUserId!.Value).Distinct().ToList());

        // A bill with three entries yields three records sharing the same Bill and BillId. Notice
        // fields stay null when no notice entry matches the entry's SrcBillEntryId.
        return source.SelectMany(u => u.Entries.Select(p => new StkOutStockPushData
        {
            OutNotice = outNoticeList.FirstOrDefault(o => o.Id == p.SrcBillId),
            OutNoticeEntry = outNoticeList.SelectMany(o => o.Entries).FirstOrDefault(o => o.EntryId == p.SrcBillEntryId),
            BillId = u.Id + "",
            BillNo = u.BillNo,
            CreateUser = createUsers.FirstOrDefault(o => o.Id == u.CreateUserId),
            Bill = u,
            Bill_Warehouse = u.Warehouse,
            Bill_Department = u.Department,
            Bill_ActualStockDepartment = u.ActualStockDepartment,
            Bill_StockDepartment = u.StockDepartment,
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
            OutNoticeEntry_DestWhArea = outNoticeWhAreaList.FirstOrDefault(o => o.Id == outNoticeList.SelectMany(i => i.Entries).FirstOrDefault(e => e.EntryId == p.SrcBillEntryId)?.WhAreaId),
        })).ToList();
    }

    public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        // localObjects must be non-empty, since First throws otherwise. Only its BillNo is used,
        // so the list should hold records of a single bill.
        var firstLocalObjects=localObjects.First();
        // Updates every StkOutStock row with that BillNo.
        await Context.Updateable<StkOutStock>().SetColumns(u => new StkOutStock{PushFlag = esSyncPushResult.IsSuccess ? PushFlag.E : PushFlag.F}).Where(u => u.BillNo == firstLocalObjects.BillNo).ExecuteCommandAsync();
    }
}
