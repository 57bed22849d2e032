/*
 * Save hooks check the header, each line, its barcode lines and the in notice quantities the lines
 * draw on. Auditing re-checks the notices and posts inventory, then updates barcodes and refreshes
 * the notices. Unauditing reverses inventory in the before hook and barcodes in the after hook.
 * RefreshStatus ends by refreshing the in notices that the refreshed receipts came from.
 */
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// Receipt bill service: goods received against in notices. Auditing puts the received quantity into the
/// receiving location of each line; in-stock bills made from the receipt (directly or through
/// tasks) move it on, and RefreshStatus counts them.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkReceive", Order = 100)]
public class StkReceiveService : StkBaseBillService<StkReceive>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used as the bill-type entity name, as the SrcBillKey that downstream lines carry, and as the
    /// key for inventory and barcode rollbacks.
    /// </summary>
    protected string EntityName => nameof(StkReceive);

    public StkReceiveService(IServiceProvider serviceProvider, SqlSugarRepository<StkReceive> rep) : base(serviceProvider, rep)
    {
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    protected override void OnBeforeAdd(StkReceive entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkReceive entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// A receipt with null Entries skips the line, barcode and source checks.
    /// </summary>
    private void BeforeSaveHandle(StkReceive entity)
    {
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        if (entity.Entries == null)
            return;

        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkReceiveEntry.MaterialId), nameof(StkReceiveEntry.AuxPropValueId), nameof(StkReceiveEntry.AuxPropValue), true);
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        var materials = Rep.Change<BdMaterial>().AsQueryable().Where(u => materialIds.Contains(u.Id)).ToList();
        foreach (var entry in entity.Entries)
        {
            // Set before validation from InQty alone: Qty 10 with InQty 3 and ReturnQty 2 gives 7
            // here, while RefreshStatus would give 5.
            entry.RemainInQty = entry.Qty - entry.InQty;
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);
            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);
            if (entry.Qty <= 0)
                throw Oops.Bah(StkErrorCode.Stk1026);
            var material = materials.First(u => u.Id == entry.MaterialId);
            // Batch-managed materials need a batch number, and the others must have none.
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            // New lines get their id here, before the barcode lines below copy it into RelEntryId.
            if (entry.EntryId == 0)
                entry.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
            if (entry.BarcodeEntries?.Count > 0)
            {
                // Only repeats within one line are rejected; the same barcode on two lines passes
                // here, and UpdateBarcodeInfo later sums it across lines.
                var duplicateBarcodeIds = entry.BarcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                if (duplicateBarcodeIds.Count > 0)
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", duplicateBarcodeIds));
                // Line and barcode quantities must agree: Qty 10 with barcode lines of 4 and 5
                // fails, reporting the line's Seq.
                if (entry.Qty != entry.BarcodeEntries.Sum(u => u.Qty))
                    throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                foreach (var barcodeEntry in entry.BarcodeEntries)
                {
                    barcodeEntry.RelEntryId = entry.EntryId;
                    barcodeEntry.RelEntrySeq = entry.Seq;
                }
            }
        }

        CheckSrcBill(entity);
    }

    /// <summary>
    /// Lines taken from an in notice may not receive more than the notice line still expects.
    /// </summary>
    private void CheckSrcBill(StkReceive entity)
    {
        // Only lines that come from an in notice and name its line id are checked.
        var srcBillEntryIds = entity.Entries.Where(u => u.SrcBillKey == nameof(StkInNotice) && u.SrcBillEntryId != null).Select(u => u.SrcBillEntryId!.Value).ToList();
        if (srcBillEntryIds.Count == 0)
            return;
        // Reads the bill number, material number and remaining receive quantity of each referenced
        // notice line.
        var billEntries = Rep.Change<StkInNotice>().AsQueryable()
            .LeftJoin<StkInNoticeEntry>((t1, t2) => t1.Id == t2.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .Where((t1, t2) => srcBillEntryIds.Contains(t2.EntryId))
            .Select((t1, t2, t3) => new { t1.BillNo, t2.EntryId, t3.Number, t2.RemainReceiveQty })
            .ToList();
        foreach (var srcBillEntry in billEntries)
        {
            // Receipt lines against the same notice line are summed: lines of 6 and 5 against a
            // remaining 10 total 11 and fail.
            var qty = entity.Entries.Where(u => u.SrcBillEntryId == srcBillEntry.EntryId).Sum(u => u.Qty);
            if (qty > srcBillEntry.RemainReceiveQty)
                throw Oops.Bah(L.Text["{0} 物料：{1} 数量({2})超出剩余收货数量({3})", srcBillEntry.BillNo, srcBillEntry.Number, qty, srcBillEntry.RemainReceiveQty]);
        }
        // Ids with no matching notice line fail, after the quantity checks on the lines that were
        // found.
        var notBillEntryIds = srcBillEntryIds.Except(billEntries.Select(u => u.EntryId)).ToList();
        if (notBillEntryIds.Count > 0)
            throw Oops.Bah(L.Text["源单明细Id不存在：{0}", string.Join(", ", notBillEntryIds)]);
    }

    private List<string> GetSrcBillKeys(StkReceive entity)
    {
        return entity.Entries.Where(u => !string.IsNullOrWhiteSpace(u.SrcBillKey)).Select(u => u.SrcBillKey).Distinct().ToList();
    }

    private List<long> GetSrcBillIds(StkReceive entity, string srcBillKey)
    {
        return entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillId != null).Select(u => u.SrcBillId!.Value).Distinct().ToList();
    }

    private List<long> GetSrcTaskIds(StkReceive entity) => [];

    protected override void OnBeforeAudit(StkReceive entity)
    {
        base.OnBeforeAudit(entity);
        // The notice check runs again at audit time, against the remaining quantities as they are
        // then, before inventory is posted.
        CheckSrcBill(entity);
        UpdateInventory(entity);
    }

    protected override void OnAfterAudit(StkReceive entity)
    {
        base.OnAfterAudit(entity);
        UpdateBarcodeInfo(entity);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    protected override void OnBeforeUnAudit(StkReceive entity)
    {
        base.OnBeforeUnAudit(entity);
        if (entity.PushFlag == PushFlag.Full)
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        // Once goods are stocked in from the receipt it can no longer be withdrawn.
        if (entity.Entries.Any(u => u.InQty > 0))
            throw Oops.Bah(StkErrorCode.StkReceive1001, entity.BillNo);
        // Rollback runs only when some line had a location, matching UpdateInventory, which posts
        // located lines only; it names the same 审核 operation that posting used.
        if (entity.Entries.Any(u => u.WhLocId != null))
            InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    protected override void OnAfterUnAudit(StkReceive entity)
    {
        base.OnAfterUnAudit(entity);
        // Barcode history is rolled back only for receipts that carry barcode lines, and only
        // after the base unaudit.
        if (entity.Entries.Any(u => u.BarcodeEntries?.Count > 0))
            BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// Received goods enter the receiving location of the line; lines without a location are only
    /// counted on the notice.
    /// </summary>
    private void UpdateInventory(StkReceive entity)
    {
        // Each located line becomes one MoveIn change of its full quantity, tied by the Rel fields
        // to this receipt, the line and the source bill number.
        var invChanges = entity.Entries.Where(u => u.WhLocId != null).Select(u => new StkInvChange
        {
            InvLogType = StkInvLogType.MoveIn,
            MaterialId = u.MaterialId,
            BatchNo = u.BatchNo,
            ProduceDate = u.ProduceDate,
            ExpiryDate = u.ExpiryDate,
            Qty = u.Qty,
            WhLocId = u.WhLocId!.Value,
            ContainerId = u.ContainerId,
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
        }).ToList();
        // A receipt with no located line posts nothing.
        if (invChanges.Count > 0)
            InventoryService.UpdateInventory(invChanges, "审核", true);
    }

    private void UpdateBarcodeInfo(StkReceive entity)
    {
        // Every barcode line of the receipt is gathered, so each change can carry the barcode's
        // total across all lines.
        var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries ?? []).ToList();
        // OpQty replaces the barcode's quantity with that total: a barcode with 3 on one line and
        // 2 on another yields two changes, each with OpQty 5 and with its own line's area,
        // location and owner.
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
            DestWhAreaId = entry.WhAreaId,
            DestWhLocId = entry.WhLocId,
            DestOwnerId = entry.OwnerId,
        })).ToList();
        if (barcodeChanges.Count > 0)
            BarcodeService.UpdateBarcodeInfo(barcodeChanges);
    }

    /// <summary>
    /// Refreshes the receipt status: in quantities come from audited in-stock lines made from the receipt,
    /// returned quantities from audited out notices made from it.
    /// </summary>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        RefreshStatus(Rep.Context.Queryable<StkReceive>().Where(u => billNos.Contains(u.BillNo)).Select(u => u.Id).ToList());
    }

    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        // Receipts are reloaded with their lines, and each one is recomputed and saved on its own.
        var bills = Rep.Context.Queryable<StkReceive>().Includes(u => u.Entries).Where(u => ids.Contains(u.Id)).ToList();
        foreach (var entity in bills)
        {
            var inStockEntries = Rep.Context.Queryable<StkInStockEntry>().LeftJoin<StkInStock>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.DocumentStatus == DocumentStatus.Approved && te.SrcBillKey == EntityName && te.SrcBillId == entity.Id).ToList();
            var returnEntries = Rep.Context.Queryable<StkOutNoticeEntry>().LeftJoin<StkOutNotice>((te, t) => te.Id == t.Id)
                .Where((te, t) => t.DocumentStatus == DocumentStatus.Approved && te.SrcBillKey == EntityName && te.SrcBillId == entity.Id).ToList();
            foreach (var entry in entity.Entries)
            {
                // In-stock quantities are net of their own returns, so an in-stock line of 7 with
                // 1 returned counts as 6.
                entry.InQty = inStockEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty - u.ReturnQty);
                entry.ReturnQty = returnEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty);
                // Example: Qty 10, InQty 6 and ReturnQty 2 give RemainInQty 2 and status Part,
                // since 8 is below 10. A line with only returns and no InQty stays New until in
                // and returned together reach Qty.
                entry.RemainInQty = Math.Max(entry.Qty - entry.InQty - entry.ReturnQty, 0);
                entry.EntryStatus = entry.InQty + entry.ReturnQty >= entry.Qty ? StkReceiveEntryStatus.Finish
                    : entry.InQty > 0 ? StkReceiveEntryStatus.Part : StkReceiveEntryStatus.New;
            }
            // If every line is Finish, the receipt becomes All, as does a receipt with no lines;
            // any line past New makes it Part.
            entity.Status = entity.Entries.All(u => u.EntryStatus == StkReceiveEntryStatus.Finish) ? StkReceiveStatus.All
                : entity.Entries.Any(u => u.EntryStatus != StkReceiveEntryStatus.New) ? StkReceiveStatus.Part : StkReceiveStatus.New;
            Rep.Context.Updateable(entity.Entries).ExecuteCommand();
            Rep.Context.Updateable(entity).ExecuteCommand();
        }

        // The in notices the receipts came from count the received and stocked quantities too.
        var srcIds = bills.SelectMany(u => u.Entries.Where(p => p.SrcBillKey == nameof(StkInNotice) && p.SrcBillId != null).Select(p => p.SrcBillId!.Value)).Distinct().ToList();
        // Only distinct in notice ids are refreshed, in one call covering all receipts, after
        // every receipt is saved.
        if (srcIds.Count > 0)
            App.GetService<StkInNoticeService>(ServiceProvider).RefreshStatus(srcIds);
    }
}
