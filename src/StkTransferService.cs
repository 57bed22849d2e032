/*
 * Maintains transfer bills that move stock between locations within one warehouse. Saving
 * validates each line, checks its batch number against the material's batch setting, and links
 * barcode lines to their entry. Auditing first releases the lock and pre-in quantities of any
 * source task, then books a transfer-out at the source and a transfer-in at the destination. Both
 * bookings use the group "审核", so a single rollback undoes them on unaudit. After audit or
 * unaudit, the barcodes and the source bills or tasks are refreshed.
 */
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// 调拨单服务: auditing moves each line's quantity from its source location to its destination
/// location, and releases the lock / pre-in that a task placed for it.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkTransfer", Order = 100)]
public class StkTransferService : StkBaseBillService<StkTransfer>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used as RelBillKey on inventory changes and as the key for rollbacks and bill-type checks.
    /// </summary>
    protected string EntityName => nameof(StkTransfer);

    public StkTransferService(IServiceProvider serviceProvider, SqlSugarRepository<StkTransfer> rep) : base(serviceProvider, rep)
    {
    }

    protected override IImportModel GetImportModel()
    {
        return new StkTransferImportModel();
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        // Each filter adds its own condition, so a row has to pass both the source-area grant and
        // the destination-area grant.
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_SrcWhAreaId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_DestWhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    protected override void OnBeforeAdd(StkTransfer entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkTransfer entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    private void BeforeSaveHandle(StkTransfer entity)
    {
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        if (entity.Entries == null)
            return;

        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkTransferEntry.MaterialId), nameof(StkTransferEntry.AuxPropValueId), nameof(StkTransferEntry.AuxPropValue), true);
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        // The materials are loaded once for all lines; a material id that is not found makes the
        // First call below throw.
        var materials = Rep.Change<BdMaterial>().AsQueryable().Where(u => materialIds.Contains(u.Id)).ToList();
        foreach (var entry in entity.Entries)
        {
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);
            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);
            if (entry.Qty <= 0)
                throw Oops.Bah(StkErrorCode.Stk1026);
            if (entry.SrcWhAreaId == 0)
                throw Oops.Bah(StkErrorCode.Stk1005);
            if (entry.SrcWhLocId == 0)
                throw Oops.Bah(StkErrorCode.Stk1006);
            if (entry.DestWhAreaId == 0)
                throw Oops.Bah(StkErrorCode.Stk1015);
            if (entry.DestWhLocId == 0)
                throw Oops.Bah(StkErrorCode.Stk1016);
            var material = materials.First(u => u.Id == entry.MaterialId);
            // A batch-managed material needs a batch number, and any other material must have
            // none.
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            // An EntryId is assigned here so that the barcode lines can reference it.
            if (entry.EntryId == 0)
                entry.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
            if (entry.BarcodeEntries?.Count > 0)
            {
                // Duplicate barcodes are checked within a single line.
                var duplicateBarcodeIds = entry.BarcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                if (duplicateBarcodeIds.Count > 0)
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", duplicateBarcodeIds));
                // The barcode quantities must add up to the line quantity: barcodes of 3 and 2 for
                // a Qty of 5.
                if (entry.Qty != entry.BarcodeEntries.Sum(u => u.Qty))
                    throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                foreach (var barcodeEntry in entry.BarcodeEntries)
                {
                    barcodeEntry.RelEntryId = entry.EntryId;
                    barcodeEntry.RelEntrySeq = entry.Seq;
                }
            }
        }
    }

    /// <summary>
    /// This helper and the two below give SrcBillRefreshStatus the distinct source keys, source ids
    /// and task ids of the bill's lines.
    /// </summary>
    private List<string> GetSrcBillKeys(StkTransfer entity)
    {
        return entity.Entries.Where(u => !string.IsNullOrWhiteSpace(u.SrcBillKey)).Select(u => u.SrcBillKey).Distinct().ToList();
    }

    private List<long> GetSrcBillIds(StkTransfer entity, string srcBillKey)
    {
        return entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillId != null).Select(u => u.SrcBillId!.Value).Distinct().ToList();
    }

    private List<long> GetSrcTaskIds(StkTransfer entity)
    {
        return entity.Entries.Where(u => u.SrcTaskId != null).Select(u => u.SrcTaskId!.Value).Distinct().ToList();
    }

    protected override void OnBeforeAudit(StkTransfer entity)
    {
        base.OnBeforeAudit(entity);
        // The task's lock is released before stock leaves the source location.
        TaskInvQtyHandle(entity);
        UpdateInventory(entity);
    }

    protected override void OnAfterAudit(StkTransfer entity)
    {
        base.OnAfterAudit(entity);
        UpdateBarcodeInfo(entity);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    protected override void OnBeforeUnAudit(StkTransfer entity)
    {
        base.OnBeforeUnAudit(entity);
        // A fully pushed bill cannot be unaudited.
        if (entity.PushFlag == PushFlag.Full)
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        // Rolls back the task releases and the transfer moves together, since both were booked
        // under the group "审核".
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    protected override void OnAfterUnAudit(StkTransfer entity)
    {
        base.OnAfterUnAudit(entity);
        if (entity.Entries.Any(u => u.BarcodeEntries?.Count > 0))
            BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// A line made from a task releases the task's lock at the source and its pre-in at the
    /// destination, for at most the task line's remaining quantity.
    /// </summary>
    private void TaskInvQtyHandle(StkTransfer entity)
    {
        var taskEntryIds = entity.Entries.Where(u => u.SrcTaskEntryId != null).Select(u => u.SrcTaskEntryId!.Value).ToList();
        if (taskEntryIds.Count == 0)
            return;
        var taskEntries = Rep.Context.Queryable<StkTaskEntry>().Where(u => taskEntryIds.Contains(u.EntryId)).ToList();
        var invChanges = new List<StkInvChange>();
        foreach (var entry in entity.Entries.Where(u => u.SrcTaskEntryId != null))
        {
            // Every referenced task line has to exist, or First throws.
            var taskEntry = taskEntries.First(u => u.EntryId == entry.SrcTaskEntryId);
            var qty = Math.Min(entry.Qty, taskEntry.RemainExecQty);
            if (qty == 0)
                continue;
            // Lowering the in-memory remaining quantity caps later lines on the same task line:
            // with 5 remaining, lines of 3 and 4 release 3 and then 2.
            taskEntry.RemainExecQty -= qty;
            // The source location is dereferenced whenever a lock exists, and the destination
            // location whenever a pre-in exists.
            if (taskEntry.RelLockInvId != null)
                invChanges.Add(TaskChange(entity, entry, taskEntry, taskEntry.SrcWhLocId!.Value, taskEntry.SrcContainerId, c => { c.InvLockLogType = StkInvLockLogType.Un_Transfer; c.LockQty = -qty; }));
            if (taskEntry.RelPreInInvId != null)
                invChanges.Add(TaskChange(entity, entry, taskEntry, taskEntry.DestWhLocId!.Value, taskEntry.DestContainerId, c => { c.InvPreInLogType = StkInvPreInLogType.Un_Transfer; c.PreInQty = -qty; }));
        }
        InventoryService.UpdateInventory(invChanges, "审核", true);
    }

    /// <summary>
    /// Stock dimensions come from the task line, bill references come from the transfer line, and
    /// set fills in the lock or pre-in part of the change.
    /// </summary>
    private StkInvChange TaskChange(StkTransfer entity, StkTransferEntry entry, StkTaskEntry taskEntry, long whLocId, long? containerId, Action<StkInvChange> set)
    {
        var change = new StkInvChange
        {
            MaterialId = taskEntry.MaterialId,
            BatchNo = taskEntry.BatchNo,
            ProduceDate = taskEntry.ProduceDate,
            ExpiryDate = taskEntry.ExpiryDate,
            WhLocId = whLocId,
            ContainerId = containerId,
            OwnerId = taskEntry.OwnerId,
            UnitId = taskEntry.UnitId,
            AuxPropValueId = taskEntry.AuxPropValueId,
            RelBillKey = EntityName,
            RelBillType = entity.BillType,
            RelBillNo = entity.BillNo,
            RelSeq = entry.Seq,
            RelBillId = entity.Id,
            RelBillEntryId = entry.EntryId,
        };
        set(change);
        return change;
    }

    private void UpdateInventory(StkTransfer entity)
    {
        // Each line yields two changes: a Qty of 5 gives -5 at the source location and +5 at the
        // destination location, which also records the source location.
        var invChanges = entity.Entries.SelectMany(u => new List<StkInvChange>
        {
            new()
            {
                InvLogType = StkInvLogType.TransferOut,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = -u.Qty,
                WhLocId = u.SrcWhLocId,
                ContainerId = u.SrcContainerId,
                OwnerId = u.OwnerId,
                UnitId = u.UnitId,
                AuxPropValueId = u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillType = entity.BillType,
                RelBillNo = entity.BillNo,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = u.SrcBillNo,
            },
            new()
            {
                InvLogType = StkInvLogType.TransferIn,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = u.Qty,
                WhLocId = u.DestWhLocId,
                SourceWhLocId = u.SrcWhLocId,
                ContainerId = u.DestContainerId,
                OwnerId = u.OwnerId,
                UnitId = u.UnitId,
                AuxPropValueId = u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillType = entity.BillType,
                RelBillNo = entity.BillNo,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = u.SrcBillNo,
            },
        }).ToList();
        InventoryService.UpdateInventory(invChanges, "审核", true);
    }

    private void UpdateBarcodeInfo(StkTransfer entity)
    {
        // Collects every barcode line on the bill so that a barcode's quantity can be totaled
        // across lines.
        var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries ?? []).ToList();
        var barcodeChanges = entity.Entries.SelectMany(entry => (entry.BarcodeEntries ?? []).Select(barcodeEntry => new BdBarcodeChange
        {
            BarcodeId = barcodeEntry.BarcodeId,
            OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId).Sum(v => v.Qty),
            OpQtyType = OpQtyType.Replace,
            CurStatus = BdBarcodeStatus.inStock,
            BatchNo = barcodeEntry.BatchNo,
            ProduceDate = barcodeEntry.ProduceDate,
            ExpiryDate = barcodeEntry.ExpiryDate,
            RelBillKey = EntityName,
            RelBillType = entity.BillType,
            RelBillId = entity.Id,
            RelBillEntryId = entry.EntryId,
            RelBillNo = entity.BillNo,
            RelBillEntrySeq = entry.Seq,
            SrcWhAreaId = entry.SrcWhAreaId,
            SrcWhLocId = entry.SrcWhLocId,
            DestWhAreaId = entry.DestWhAreaId,
            DestWhLocId = entry.DestWhLocId,
            DestOwnerId = entry.OwnerId,
        })).ToList();
        // BarcodeService is called only when the bill has barcode lines.
        if (barcodeChanges.Count > 0)
            BarcodeService.UpdateBarcodeInfo(barcodeChanges);
    }
}
