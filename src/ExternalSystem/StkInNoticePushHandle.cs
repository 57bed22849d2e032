/*
 * Selects audited inbound-notice bills of the subclass's bill types whose Status is All and whose
 * push has not succeeded. Each bill expands into one push record per entry, carrying the bill, its
 * warehouse, department, supplier and customer, plus the entry's master data. UpdateFlag then
 * takes one bill's records with the push result. Success removes the bill from later queries, and
 * Failed keeps it eligible.
 */
using System.Linq.Expressions;
using Admin.NET.Core;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

public abstract class StkInNoticePushHandle : BasePushHandle<StkInNoticePushData> {
    protected StkInNoticePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider,
        context) {
    }

    /// <summary>
    /// Supplied by each concrete handler; only bills whose BillType appears here are queried.
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    public override async Task<List<StkInNoticePushData>> QueryLocalObject(DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null, IList<string>? queryBillNos = null) {
        // Time bounds are inclusive and applied only when given; the bill-number filter applies
        // only to a non-empty list.
        var query = Context.Queryable<StkInNotice>()
            .IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.Audit)
            .Where(u => u.Status == StkInNoticeStatus.All)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.Default || u.PushFlag == PushFlag.Failed)
            .WhereIF(queryBillNos is { Count: > 0 }, u => queryBillNos!.Contains(u.BillNo))
            .WhereIF(queryBeginTime != null, u => u.ApproveTime >= queryBeginTime)
            .WhereIF(queryEndTime != null, u => u.ApproveTime <= queryEndTime);
        var bills = await query.ToListAsync();
        // Distinct creator ids keep the user lookup to one per user; bills with no creator are
        // skipped.
        var createUsers = await QueryUserList(bills.Where(u => u.CreateUserId!.HasValue)
            .Select(p => p.CreateUserId!.Value)
            .Distinct()
            .ToList());
        // Each entry becomes one record with its bill's data repeated. A bill of two entries gives
        // two records, and a bill with no entries gives none. CreateUser stays null when no user
        // matches.
        return bills.SelectMany(u => u.Entries, (u, p) => new StkInNoticePushData {
            BillId = u.Id.ToString() ?? "",
            BillNo = u.BillNo,
            CreateUser = createUsers.FirstOrDefault(o => o.Id == u.CreateUserId),
            Bill = u,
            Bill_Warehouse = u.Warehouse,
            Bill_Department = u.Department,
            Bill_Supplier = u.Supplier,
            Bill_Customer = u.Customer,
            Entry = p,
            Entry_Material = p.Material,
            Entry_BatchFile = p.BatchFile,
            Entry_WhArea = p.WhArea,
            Entry_Unit = p.Unit,
            Entry_Owner = p.Owner,
            Entry_AuxPropValue = p.AuxPropValue
        }).ToList();
    }

    public override async Task UpdateFlag(List<StkInNoticePushData> localObjects, EsSyncPushResult esSyncPushResult,
        bool isByLastPushTime) {
        // The flag is set on every bill row with the first record's BillNo, so one call covers one
        // bill; an empty list throws.
        var firstLocalObjects = localObjects[0];
        await Context.Updateable<StkInNotice>()
            .SetColumns(u => new StkInNotice {
                PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Success : PushFlag.Failed
            })
            .Where(u => u.BillNo == firstLocalObjects.BillNo)
            .ExecuteCommandAsync();
    }
}

public class StkInNoticePushData : EsBasePush {
    public StkInNotice Bill { get; set; } = null!;
    public StkInNoticeEntry Entry { get; set; } = null!;

    public BdWarehouse? Bill_Warehouse { get; set; }
    public BdDepartment? Bill_Department { get; set; }
    public BdSupplier? Bill_Supplier { get; set; }
    public BdCustomer? Bill_Customer { get; set; }
    public BdMaterial? Entry_Material { get; set; }
    public BdBatchFile? Entry_BatchFile { get; set; }
    public BdWhArea? Entry_WhArea { get; set; }
    public BdWhLoc? Entry_WhLoc { get; set; }
    public BdUnit? Entry_Unit { get; set; }
    public BdContainer? Entry_Container { get; set; }
    public BdOwner? Entry_Owner { get; set; }
    public BdAuxPropValue? Entry_AuxPropValue { get; set; }
}
