/*
 * Validates stock adjustment bills on save and posts their lines to inventory before audit. After
 * audit it updates barcodes and recomputes executed quantities on the source adjustment lines.
 * Unaudit reverses inventory first and barcodes afterwards. Pushing and unauditing are both
 * refused for a fully pushed bill until ResetPush clears the flag.
 */
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// Stock adjustment service. Auditing adds each line's quantity to stock, or takes it away, as the
/// direction set on the bill type's extension says (StkBillTypeExtStkAdjustment.Direction): an increase
/// type posts the signed quantity, a decrease type takes stock away whatever the sign (the handheld's
/// adjustment-out saves its lines negated).
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkAdjustment", Order = 100)]
public class StkAdjustmentService : StkBaseBillService<StkAdjustment>, IDynamicApiController, ITransient
{
    /// <summary>
    /// This name keys the bill-type check, extension lookup, inventory and barcode records, their
    /// rollback and source-line links, so all must agree.
    /// </summary>
    protected string EntityName => nameof(StkAdjustment);

    public StkAdjustmentService(IServiceProvider serviceProvider, SqlSugarRepository<StkAdjustment> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Restricts custom paging by warehouse on the header and by area and owner on the line columns
    /// before the base query runs.
    /// </summary>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    protected override void OnBeforeAdd(StkAdjustment entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkAdjustment entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Shared by add and update; the first broken rule throws. A bill with null Entries passes once
    /// its warehouse and bill type check out.
    /// </summary>
    private void BeforeSaveHandle(StkAdjustment entity)
    {
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        if (entity.Entries == null)
            return;

        // Aux property values are filled and saved for the lines before any line is checked.
        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkAdjustmentEntry.MaterialId), nameof(StkAdjustmentEntry.AuxPropValueId), nameof(StkAdjustmentEntry.AuxPropValue), true);
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        var materials = Rep.Change<BdMaterial>().AsQueryable().Where(u => materialIds.Contains(u.Id)).ToList();
        foreach (var entry in entity.Entries)
        {
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);
            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);
            // a quantity is signed: the stock cycle's loss and the comparison's surplus post negative lines
            if (entry.Qty == 0)
                throw Oops.Bah(StkErrorCode.Stk1026);
            if (entry.WhAreaId == 0)
                throw Oops.Bah(StkErrorCode.Stk1005);
            if (entry.WhLocId == 0)
                throw Oops.Bah(StkErrorCode.Stk1006);
            var material = materials.First(u => u.Id == entry.MaterialId);
            // A batch number must be present exactly when the material is batch managed.
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            // A new line gets its EntryId here, before its barcode rows copy it as RelEntryId.
            if (entry.EntryId == 0)
                entry.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
            if (entry.BarcodeEntries?.Count > 0)
            {
                // Only duplicates within one line are caught: rows with barcode Ids 7, 7 and 9
                // report 7.
                var duplicateBarcodeIds = entry.BarcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                if (duplicateBarcodeIds.Count > 0)
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", duplicateBarcodeIds));
                // Line quantity is compared by magnitude: Qty -5 passes with rows of 2 and 3 and
                // fails with rows of 2 and 2.
                if (Math.Abs(entry.Qty) != entry.BarcodeEntries.Sum(u => u.Qty))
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
    /// Waits synchronously on the async extension list and picks the entry for this bill's type
    /// number; a null extension throws Stk1024, the same code save uses for an unknown bill type.
    /// </summary>
    private StkBillTypeExtStkAdjustment GetBillTypeExt(StkAdjustment entity)
    {
        var billTypeExt = ServiceProvider.GetService<StkBillTypeExtService>().GetExtList<StkBillTypeExtStkAdjustment>(EntityName).GetAwaiter().GetResult()
            .FirstOrDefault(u => u.billType.Number == entity.BillType);
        return billTypeExt.billTypeExt ?? throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
    }

    /// <summary>
    /// Builds one inventory change per line. Increase posts Qty as signed, so Qty -3 posts -3
    /// AdjustIn; any other direction posts minus the magnitude, so Qty 3 and Qty -3 both post -3
    /// AdjustOut.
    /// </summary>
    protected override void OnBeforeAudit(StkAdjustment entity)
    {
        base.OnBeforeAudit(entity);
        var direction = GetBillTypeExt(entity).Direction;
        var invChanges = entity.Entries.Select(u => new StkInvChange
        {
            InvLogType = direction == StkAdjustmentDirection.Increase ? StkInvLogType.AdjustIn : StkInvLogType.AdjustOut,
            MaterialId = u.MaterialId,
            BatchNo = u.BatchNo,
            ProduceDate = u.ProduceDate,
            ExpiryDate = u.ExpiryDate,
            Qty = direction == StkAdjustmentDirection.Increase ? u.Qty : -Math.Abs(u.Qty),
            WhLocId = u.WhLocId,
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
        // Unaudit's RollbackInventory undoes changes posted under this same tag.
        InventoryService.UpdateInventory(invChanges, "审核", true);
    }

    /// <summary>
    /// Each barcode row becomes a Replace change whose OpQty is that barcode's total over all
    /// lines. A barcode with rows of 2 and 3 on two lines therefore gets two changes, each of 5.
    /// Increase leaves barcodes inStock; any other direction leaves them Sended.
    /// </summary>
    protected override void OnAfterAudit(StkAdjustment entity)
    {
        base.OnAfterAudit(entity);
        var direction = GetBillTypeExt(entity).Direction;
        var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries ?? []).ToList();
        var barcodeChanges = entity.Entries.SelectMany(entry => (entry.BarcodeEntries ?? []).Select(barcodeEntry => new BdBarcodeChange
        {
            BarcodeId = barcodeEntry.BarcodeId,
            OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId).Sum(v => v.Qty),
            OpQtyType = OpQtyType.Replace,
            CurStatus = direction == StkAdjustmentDirection.Increase ? BdBarcodeStatus.inStock : BdBarcodeStatus.Sended,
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
        RefreshSrcExecQty(entity);
    }

    protected override void OnBeforeUnAudit(StkAdjustment entity)
    {
        base.OnBeforeUnAudit(entity);
        // A fully pushed bill cannot be unaudited until ResetPush clears the flag.
        if (entity.PushFlag == PushFlag.Full)
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        // Reverses the inventory changes posted under this bill's Id with the audit tag.
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    protected override void OnAfterUnAudit(StkAdjustment entity)
    {
        base.OnAfterUnAudit(entity);
        if (entity.Entries.Any(u => u.BarcodeEntries?.Count > 0))
            BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
        // Source lines are recounted here as well, from whatever audited adjustments the database
        // then holds.
        RefreshSrcExecQty(entity);
    }

    /// <summary>
    /// The request lines an adjustment was made from (SrcBillKey StkAdjustment) count as executed what the audited
    /// adjustments made from them hold, so the handheld offers only the rest (Qty - ExecQty).
    /// </summary>
    private void RefreshSrcExecQty(StkAdjustment entity)
    {
        // Only lines linked to another adjustment count; their SrcBillId values are source header
        // Ids.
        var srcIds = entity.Entries.Where(u => u.SrcBillKey == EntityName).Select(u => u.SrcBillId).Distinct().ToList();
        if (srcIds.Count == 0)
            return;
        // Sums come only from audited adjustments that link back to these source bills.
        var execs = Rep.Context.Queryable<StkAdjustmentEntry>().LeftJoin<StkAdjustment>((te, t) => te.Id == t.Id)
            .Where((te, t) => t.DocumentStatus == DocumentStatus.Auditted && te.SrcBillKey == EntityName && srcIds.Contains(te.SrcBillId))
            .Select((te, t) => new { te.SrcBillEntryId, te.Qty }).ToList();
        // Loads every line of the source bills, since a line's Id is its header Id.
        var srcEntries = Rep.Context.Queryable<StkAdjustmentEntry>().Where(u => srcIds.Contains((long?)u.Id)).ToList();
        // ExecQty is the sum of magnitudes of the linked lines: lines of -4 and 6 give 10, and a
        // line that nothing links to gets 0.
        srcEntries.ForEach(u => u.ExecQty = execs.Where(v => v.SrcBillEntryId == u.EntryId).Sum(v => Math.Abs(v.Qty)));
        Rep.Context.Updateable(srcEntries).UpdateColumns(u => u.ExecQty).ExecuteCommand();
    }

    /// <summary>
    /// Batch push: each bill goes to the external system with the push setting named on its bill type.
    /// </summary>
    [HttpPost("push")]
    public Task<List<ExecResult>> Push(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = Rep.GetFirst(u => u.Id == id) ?? throw Oops.Bah(BaseErrorCode.Base1000, id);
            if (entity.PushFlag == PushFlag.Full)
                throw Oops.Bah(StkErrorCode.Stk1029, entity.BillNo);
            var billTypeExt = GetBillTypeExt(entity);
            if (string.IsNullOrEmpty(billTypeExt.PushSettingNumberToUse))
                throw Oops.Bah(StkErrorCode.Stk1030, entity.BillType);
            var setting = ServiceProvider.GetService<SqlSugarRepository<EsSyncPushSetting>>().GetFirst(u => u.Number == billTypeExt.PushSettingNumberToUse)
                ?? throw Oops.Bah(StkErrorCode.Stk1031, billTypeExt.PushSettingNumberToUse);
            // Waits synchronously and reads the first result; any status other than Success throws
            // with the external message.
            var result = ExternalSyncService.Push(new EsSyncPushInput2 { BillNo = entity.BillNo, SettingNumber = setting.Number, EsType = setting.EsType })
                .GetAwaiter().GetResult().First();
            if (result.Status != EsSyncHandleStatus.Success)
                throw Oops.Bah(result.Message);
            return result.Message;
        }));
    }

    [HttpPost("resetPush")]
    public Task<List<ExecResult>> ResetPush(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = Rep.GetFirst(u => u.Id == id) ?? throw Oops.Bah(BaseErrorCode.Base1000, id);
            // Clears the flag whatever its current value, which re-enables Push and unaudit for
            // the bill.
            entity.PushFlag = PushFlag.No;
            Rep.Update(entity);
            return (string)L.Text["单据编号：{0} 重置推送成功", entity.BillNo];
        }));
    }
}
