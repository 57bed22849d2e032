/*
 * Save hooks check the header and each line before a notice is stored. The audit and unaudit hooks
 * pass this class's key and id readers to SrcBillRefreshStatus, so upstream bills follow the
 * notice. Unaudit is refused once the notice is fully pushed, or once any line has gone out or
 * been allocated. RefreshStatus is reached by bill number from the API or by id from the base
 * service, and it rewrites the lines and the header with recomputed figures.
 */
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// Out notice bill service: notices that out-stock bills, transfers and tasks are made from. RefreshStatus
/// recomputes the out, remaining and allocated quantities from those bills.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkOutNotice", Order = 100)]
public class StkOutNoticeService : StkBaseBillService<StkOutNotice>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Downstream lines and tasks carry this value in SrcBillKey, and bill types are looked up
    /// under it.
    /// </summary>
    protected string EntityName => nameof(StkOutNotice);

    public StkOutNoticeService(IServiceProvider serviceProvider, SqlSugarRepository<StkOutNotice> rep) : base(serviceProvider, rep)
    {
    }

    protected override IImportModel GetImportModel()
    {
        return new StkOutNoticeImportModel();
    }

    /// <summary>
    /// Restricts the custom page query to the user's warehouses, areas and owners before the base
    /// query setup runs.
    /// </summary>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    protected override void OnBeforeAdd(StkOutNotice entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkOutNotice entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    private void BeforeSaveHandle(StkOutNotice entity)
    {
        // Header checks come first: a warehouse is required, and the bill type must be registered
        // for this entity. A notice with null Entries passes with no line checks.
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        if (entity.Entries == null)
            return;

        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkOutNoticeEntry.MaterialId), nameof(StkOutNoticeEntry.AuxPropValueId), nameof(StkOutNoticeEntry.AuxPropValue), true);
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        var materials = Rep.Change<BdMaterial>().AsQueryable().Where(u => materialIds.Contains(u.Id)).ToList();
        foreach (var entry in entity.Entries)
        {
            // Set before the line checks and not clamped: Qty 10 with OutQty 4 gives 6, but Qty 3
            // with OutQty 4 gives −1, whereas RefreshStatus clamps at zero.
            entry.RemainOutQty = entry.Qty - entry.OutQty;
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);
            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);
            if (entry.Qty <= 0)
                throw Oops.Bah(StkErrorCode.Stk1026);
            // MaterialId 0 was rejected above; an id with no BdMaterial row makes First throw.
            var material = materials.First(u => u.Id == entry.MaterialId);
            // Only materials without batch management are checked, so a batch-managed line may
            // still be saved without a batch.
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
        }
    }

    private List<string> GetSrcBillKeys(StkOutNotice entity)
    {
        return entity.Entries.Where(u => !string.IsNullOrWhiteSpace(u.SrcBillKey)).Select(u => u.SrcBillKey).Distinct().ToList();
    }

    private List<long> GetSrcBillIds(StkOutNotice entity, string srcBillKey)
    {
        return entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillId != null).Select(u => u.SrcBillId!.Value).Distinct().ToList();
    }

    /// <summary>
    /// Out notices take no upstream tasks, so SrcBillRefreshStatus never refreshes tasks for them.
    /// </summary>
    private List<long> GetSrcTaskIds(StkOutNotice entity) => [];

    protected override void OnAfterAudit(StkOutNotice entity)
    {
        base.OnAfterAudit(entity);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    protected override void OnBeforeUnAudit(StkOutNotice entity)
    {
        base.OnBeforeUnAudit(entity);
        if (entity.PushFlag == PushFlag.Full)
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        if (entity.Entries.Any(u => u.OutQty > 0 || u.AllocateQty > 0))
            throw Oops.Bah(StkErrorCode.StkOutNotice1001, entity.BillNo);
    }

    protected override void OnAfterUnAudit(StkOutNotice entity)
    {
        base.OnAfterUnAudit(entity);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// 刷新出库通知单状态
    /// </summary>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        RefreshStatus(Rep.Context.Queryable<StkOutNotice>().Where(u => billNos.Contains(u.BillNo)).Select(u => u.Id).ToList());
    }

    /// <summary>
    /// Not exposed as an endpoint; SrcBillRefreshStatus in the base service calls this overload
    /// with notice ids.
    /// </summary>
    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        // Each bill and its lines are recomputed and saved one at a time.
        var bills = Rep.Context.Queryable<StkOutNotice>().Includes(u => u.Entries).Where(u => ids.Contains(u.Id)).ToList();
        foreach (var entity in bills)
        {
            // Out quantities: audited out-stock lines (net of returns) and audited transfer lines made from the notice.
            var outStockEntries = Rep.Context.Queryable<StkOutStockEntry>().LeftJoin<StkOutStock>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.DocumentStatus == DocumentStatus.Approved && te.SrcBillKey == EntityName && te.SrcBillId == entity.Id).ToList();
            var transferEntries = Rep.Context.Queryable<StkTransferEntry>().LeftJoin<StkTransfer>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.DocumentStatus == DocumentStatus.Approved && te.SrcBillKey == EntityName && te.SrcBillId == entity.Id).ToList();
            // Allocated quantities: the lines of the tasks made from the notice; a manually closed task line keeps only what it executed.
            var taskEntries = Rep.Context.Queryable<StkTaskEntry>().LeftJoin<StkTask>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.SrcBillKey == EntityName && t.SrcBillId == entity.Id).ToList();
            foreach (var entry in entity.Entries)
            {
                // Example: an audited out-stock line of 10 with 2 returned, plus a transfer line
                // of 3, gives OutQty 11.
                entry.OutQty = outStockEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty - u.ReturnQty)
                    + transferEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty);
                entry.RemainOutQty = Math.Max(entry.Qty - entry.OutQty, 0);
                // Example: a manually closed task line with Qty 8 and ExecQty 5 adds 5, while an
                // open one adds 8.
                entry.AllocateQty = taskEntries.Where(u => u.SrcBillEntryId == entry.EntryId)
                    .Sum(u => u.EntryStatus == StkTaskEntryStatus.ManualClosed ? u.ExecQty : u.Qty);
                // ShutOff lines keep their status. Otherwise, for Qty 10, an OutQty of 10 or more
                // is Finished, 4 is Part and 0 is Create.
                if (entry.EntryStatus != StkOutNoticeEntryStatus.ShutOff)
                {
                    entry.EntryStatus = entry.OutQty >= entry.Qty ? StkOutNoticeEntryStatus.Finished
                        : entry.OutQty > 0 ? StkOutNoticeEntryStatus.Part : StkOutNoticeEntryStatus.Create;
                }
            }
            // If every line is Finished or ShutOff, the notice becomes All, which is also the
            // result for a notice with no lines. Otherwise, any line not in Create, ShutOff
            // included, makes it Part.
            entity.Status = entity.Entries.All(u => u.EntryStatus is StkOutNoticeEntryStatus.Finished or StkOutNoticeEntryStatus.ShutOff) ? StkOutNoticeStatus.All
                : entity.Entries.Any(u => u.EntryStatus != StkOutNoticeEntryStatus.Create) ? StkOutNoticeStatus.Part : StkOutNoticeStatus.Create;
            // A notice marked 无需分配 keeps that status. For the rest, every line with AllocateQty at
            // least Qty means 全部分配, any line above zero means 部分分配, and otherwise 未分配.
            if (entity.AllocateStatus != StkOutNoticeAllocateStatus.无需分配)
            {
                entity.AllocateStatus = entity.Entries.All(u => u.AllocateQty >= u.Qty) ? StkOutNoticeAllocateStatus.全部分配
                    : entity.Entries.Any(u => u.AllocateQty > 0) ? StkOutNoticeAllocateStatus.部分分配 : StkOutNoticeAllocateStatus.未分配;
            }
            // Lines are written before the header, and no transaction is opened here.
            Rep.Context.Updateable(entity.Entries).ExecuteCommand();
            Rep.Context.Updateable(entity).ExecuteCommand();
        }
    }
}
