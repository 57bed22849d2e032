/*
 * Maintains transfer notices, the bills that transfer bills and tasks are created from. Saving
 * validates the header and lines and fills in auxiliary property values. RefreshStatus recomputes
 * each line's transferred, remaining and allocated quantities from approved transfers and from
 * tasks. Those totals then drive the line status, the header status and the allocation status.
 * Once any line has been transferred or allocated, the notice can no longer be unaudited.
 */
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// 调拨通知单服务: notices that transfer bills are made from; RefreshStatus recomputes the
/// transferred and remaining quantities from the audited transfers.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkTransferNotice", Order = 100)]
public class StkTransferNoticeService : StkBaseBillService<StkTransferNotice>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Matches bill-type rows, and is also the SrcBillKey that transfers and tasks carry when they
    /// point back to this notice.
    /// </summary>
    protected string EntityName => nameof(StkTransferNotice);

    public StkTransferNoticeService(IServiceProvider serviceProvider, SqlSugarRepository<StkTransferNotice> rep) : base(serviceProvider, rep)
    {
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        // Filters by the owner on the line column, which joins the line table into the page query.
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    protected override void OnBeforeAdd(StkTransferNotice entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkTransferNotice entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    private void BeforeSaveHandle(StkTransferNotice entity)
    {
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        if (entity.Entries == null)
            return;
        // Auxiliary property values are filled and saved before the lines are validated.
        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkTransferNoticeEntry.MaterialId), nameof(StkTransferNoticeEntry.AuxPropValueId), nameof(StkTransferNoticeEntry.AuxPropValue), true);
        foreach (var entry in entity.Entries)
        {
            // Computed before validation; Qty 10 with TransferQty 4 leaves 6.
            entry.RemainTransferQty = entry.Qty - entry.TransferQty;
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);
            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);
            if (entry.Qty <= 0)
                throw Oops.Bah(StkErrorCode.Stk1026);
        }
    }

    protected override void OnBeforeUnAudit(StkTransferNotice entity)
    {
        base.OnBeforeUnAudit(entity);
        // Blocks unauditing as soon as any line has been transferred or allocated.
        if (entity.Entries.Any(u => u.TransferQty > 0 || u.AllocateQty > 0))
            throw Oops.Bah(StkErrorCode.StkTransferNotice1001, entity.BillNo);
    }

    /// <summary>
    /// 刷新调拨通知单状态
    /// </summary>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        // Turns bill numbers into ids; numbers that do not exist are simply dropped.
        RefreshStatus(Rep.Context.Queryable<StkTransferNotice>().Where(u => billNos.Contains(u.BillNo)).Select(u => u.Id).ToList());
    }

    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        var bills = Rep.Context.Queryable<StkTransferNotice>().Includes(u => u.Entries).Where(u => ids.Contains(u.Id)).ToList();
        foreach (var entity in bills)
        {
            // Only approved transfer lines sourced from this notice count toward the transferred
            // quantity.
            var transferEntries = Rep.Context.Queryable<StkTransferEntry>().LeftJoin<StkTransfer>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.DocumentStatus == DocumentStatus.Approved && te.SrcBillKey == EntityName && te.SrcBillId == entity.Id).ToList();
            // Task lines count regardless of the task's status.
            var taskEntries = Rep.Context.Queryable<StkTaskEntry>().LeftJoin<StkTask>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.SrcBillKey == EntityName && t.SrcBillId == entity.Id).ToList();
            foreach (var entry in entity.Entries)
            {
                // The transferred quantity can exceed Qty, so the remaining quantity is clamped at
                // 0: Qty 10 with transfers of 4 and 8 gives TransferQty 12 and RemainTransferQty
                // 0.
                entry.TransferQty = transferEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty);
                entry.RemainTransferQty = Math.Max(entry.Qty - entry.TransferQty, 0);
                // A manually closed task line counts only what it executed; a line with Qty 5
                // closed at ExecQty 3 counts as 3.
                entry.AllocateQty = taskEntries.Where(u => u.SrcBillEntryId == entry.EntryId)
                    .Sum(u => u.EntryStatus == StkTaskEntryStatus.ManualClosed ? u.ExecQty : u.Qty);
                entry.EntryStatus = entry.TransferQty >= entry.Qty ? StkOutNoticeEntryStatus.Finished
                    : entry.TransferQty > 0 ? StkOutNoticeEntryStatus.Part : StkOutNoticeEntryStatus.Create;
            }
            // LINQ All is true for a notice with no lines, so such a notice gets the status All.
            entity.Status = entity.Entries.All(u => u.EntryStatus == StkOutNoticeEntryStatus.Finished) ? StkTransferNoticeStatus.All
                : entity.Entries.Any(u => u.TransferQty > 0) ? StkTransferNoticeStatus.Part : StkTransferNoticeStatus.Create;
            // A notice marked 无需分配 keeps that allocation status.
            if (entity.AllocateStatus != StkTransferNoticeAllocateStatus.无需分配)
            {
                entity.AllocateStatus = entity.Entries.All(u => u.AllocateQty >= u.Qty) ? StkTransferNoticeAllocateStatus.全部分配
                    : entity.Entries.Any(u => u.AllocateQty > 0) ? StkTransferNoticeAllocateStatus.部分分配 : StkTransferNoticeAllocateStatus.未分配;
            }
            // Writes the lines first and then the header, once per notice.
            Rep.Context.Updateable(entity.Entries).ExecuteCommand();
            Rep.Context.Updateable(entity).ExecuteCommand();
        }
    }
}
