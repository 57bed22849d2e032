/*
 * Selects audited assembled-app bills of the types a subclass names whose push has not yet
 * succeeded. It turns them into one flat push record per entry, with the bill's warehouses, the
 * entry's master data and the creating user. UpdateFlag then takes one bill's records and the push
 * result. Success drops the bill from later queries; Failed keeps it eligible.
 */
using System.Linq.Expressions;
using Admin.NET.Core;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Stk;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

public abstract class StkAssembledAppPushHandle : BasePushHandle<StkAssembledAppPushData> {
    protected StkAssembledAppPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(
        serviceProvider, context) {
    }

    /// <summary>
    /// Bill types a concrete handler pushes; a bill whose BillType is not in this list is never
    /// selected.
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    public override async Task<List<StkAssembledAppPushData>> QueryLocalObject(DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null, IList<string>? queryBillNos = null) {
        // Both approve-time bounds are inclusive and, like the bill-number filter, are applied
        // only when supplied; a null or empty bill-number list adds no restriction.
        var query = Context.Queryable<StkAssembledApp>()
            .IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.Audit)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.Default || u.PushFlag == PushFlag.Failed)
            .WhereIF(queryBillNos is { Count: > 0 }, u => queryBillNos!.Contains(u.BillNo))
            .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime)
            .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime);
        var bills = await query.ToListAsync();
        // Creator ids are deduplicated so each user is looked up once, and bills without a creator
        // are left out of the lookup.
        var createUsers = await QueryUserList(bills.Where(u => u.CreateUserId!.HasValue)
            .Select(p => p.CreateUserId!.Value)
            .Distinct()
            .ToList());
        // One record per entry: a bill with three entries yields three records sharing the same
        // Bill, BillId, BillNo and CreateUser, while a bill with no entries yields none.
        // CreateUser is null when no fetched user has a matching Id.
        return bills.SelectMany(u => u.Entries, (u, p) => new StkAssembledAppPushData {
            BillId = u.Id.ToString() ?? "",
            BillNo = u.BillNo,
            CreateUser = createUsers.FirstOrDefault(o => o.Id == u.CreateUserId),
            Bill = u,
            Bill_Warehouse = u.Warehouse,
            Bill_NsWarehouse = u.NsWarehouse,
            Entry = p,
            Entry_Material = p.Material,
            Entry_BatchFile = p.BatchFile,
            Entry_WhArea = p.WhArea,
            Entry_WhLoc = p.WhLoc,
            Entry_Container = p.Container,
            Entry_Unit = p.Unit,
            Entry_Owner = p.Owner,
            Entry_AuxPropValue = p.AuxPropValue
        }).ToList();
    }


    public override async Task UpdateFlag(List<StkAssembledAppPushData> localObjects, EsSyncPushResult esSyncPushResult,
        bool isByLastPushTime) {
        // Only the first record's BillNo is read, so the whole list is treated as one bill and
        // every row with that number gets the flag; an empty list throws here.
        var firstLocalObjects = localObjects[0];
        await Context.Updateable<StkAssembledApp>()
            .SetColumns(u => new StkAssembledApp {
                PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Success : PushFlag.Failed
            })
            .Where(u => u.BillNo == firstLocalObjects.BillNo)
            .ExecuteCommandAsync();
    }
}

public class StkAssembledAppPushData : EsBasePush {
    public StkAssembledApp Bill { get; set; } = null!;
    public BdWarehouse? Bill_Warehouse { get; set; }
    public BdNSWarehouse? Bill_NsWarehouse { get; set; }
    public StkAssembledAppEntry Entry { get; set; } = null!;
    public BdMaterial? Entry_Material { get; set; }
    public BdBatchFile? Entry_BatchFile { get; set; }
    public BdWhArea? Entry_WhArea { get; set; }
    public BdWhLoc? Entry_WhLoc { get; set; }
    public BdContainer? Entry_Container { get; set; }
    public BdUnit? Entry_Unit { get; set; }
    public BdOwner? Entry_Owner { get; set; }
    public BdAuxPropValue? Entry_AuxPropValue { get; set; }
    public StkAssembledAppSubEntry? SubEntry { get; set; }
    public BdMaterial? SubEntry_Material { get; set; }
    public BdBatchFile? SubEntry_BatchFile { get; set; }
    public BdWhArea? SubEntry_WhArea { get; set; }
    public BdWhLoc? SubEntry_WhLoc { get; set; }
    public BdContainer? SubEntry_Container { get; set; }
    public BdUnit? SubEntry_Unit { get; set; }
    public BdOwner? SubEntry_Owner { get; set; }
    public BdAuxPropValue? SubEntry_AuxPropValue { get; set; }
}
