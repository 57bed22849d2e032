/*
 * Runs a stock count bill from its draft state through counting to a finished count. Auditing
 * snapshots the warehouse's non-zero book stock into system lines, and those lines start out
 * counted as zero, so each one reads as a full loss. Counted quantities then arrive either typed
 * in through CountInput or scanned through Submit, which sums the barcode logs per line. Finish
 * books each line's gain or loss into stock under the group "盘点结束". UnFinish rolls that group back
 * and reopens counting, and unauditing deletes the system lines and barcode logs.
 */
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// Stock count bill service. Auditing opens the count: the book quantities of the warehouse (limited to the
/// bill's areas and materials when given) become the system lines. Counted quantities come from the
/// handheld (Submit, by barcode) or from countInput; finishing the count books every gain and loss
/// into stock, unFinish takes them back.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkStockCount", Order = 100)]
public class StkStockCountService : StkBaseBillService<StkStockCount>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used to match bill-type rows, as RelBillKey on inventory changes, and as the key UnFinish
    /// uses to find this bill's inventory logs.
    /// </summary>
    protected string EntityName => nameof(StkStockCount);

    public StkStockCountService(IServiceProvider serviceProvider, SqlSugarRepository<StkStockCount> rep) : base(serviceProvider, rep)
    {
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        // Has no effect for the super admin or when the page query has no WarehouseId column.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    protected override void OnBeforeAdd(StkStockCount entity)
    {
        base.OnBeforeAdd(entity);
        entity.StockCountStatus = StockCountStatus.New;
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkStockCount entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Shared by add and update: a warehouse is required, the bill type must be registered for this
    /// entity, and every line's gain and loss is recomputed; a null Entries list just skips the
    /// recalculation.
    /// </summary>
    private void BeforeSaveHandle(StkStockCount entity)
    {
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        foreach (var entry in entity.Entries ?? [])
            CalcGainLoss(entry);
    }

    private static void CalcGainLoss(StkStockCountEntry entry)
    {
        // At most one of the two is non-zero: AcctQty 10 and CountQty 7 give GainQty 0 and LossQty
        // 3, while CountQty 12 gives GainQty 2 and LossQty 0.
        entry.GainQty = Math.Max(entry.CountQty - entry.AcctQty, 0);
        entry.LossQty = Math.Max(entry.AcctQty - entry.CountQty, 0);
    }

    /// <summary>
    /// The book quantities in scope become the system lines, and counting starts.
    /// </summary>
    protected override void OnBeforeAudit(StkStockCount entity)
    {
        base.OnBeforeAudit(entity);
        // An empty area or material list adds no condition through WhereIF, so the whole warehouse
        // is in scope.
        var whAreaIds = entity.WhAreaEntries?.Select(u => u.WhAreaId).ToList() ?? [];
        var materialIds = entity.MaterialEntries?.Select(u => u.MaterialId).ToList() ?? [];
        // Rows with zero quantity get no line, and ordering by Id makes the Seq numbers follow
        // inventory order.
        var invList = Rep.Context.Queryable<StkInventory>()
            .Where(u => u.WarehouseId == entity.WarehouseId && u.Qty != 0)
            .WhereIF(whAreaIds.Count > 0, u => whAreaIds.Contains(u.WhAreaId))
            .WhereIF(materialIds.Count > 0, u => materialIds.Contains(u.MaterialId))
            .OrderBy(u => u.Id)
            .ToList();
        // System lines are numbered after the lines already on the bill; with 2 existing lines
        // they start at 3.
        var seq = entity.Entries?.Count ?? 0;
        // Id holds the bill's id, which links each line to its header, and LossQty starts at the
        // full book quantity because nothing has been counted yet.
        var entries = invList.Select(inv => new StkStockCountEntry
        {
            Id = entity.Id,
            EntryId = Yitter.IdGenerator.YitIdHelper.NextId(),
            Seq = ++seq,
            MaterialId = inv.MaterialId,
            BatchNo = inv.BatchNo,
            ProduceDate = inv.ProduceDate,
            ExpiryDate = inv.ExpiryDate,
            WhAreaId = inv.WhAreaId,
            WhLocId = inv.WhLocId,
            ContainerId = inv.ContainerId,
            OwnerId = inv.OwnerId,
            AuxPropValueId = inv.AuxPropValueId,
            UnitId = inv.UnitId,
            AcctQty = inv.Qty,
            CountQty = 0,
            LossQty = inv.Qty,
            IsSystem = true,
        }).ToList();
        // The lines are inserted directly rather than through entity.Entries.
        if (entries.Count > 0)
            Rep.Context.Insertable(entries).ExecuteCommand();
        entity.StockCountStatus = StockCountStatus.盘点中;
    }

    protected override void OnBeforeUnAudit(StkStockCount entity)
    {
        base.OnBeforeUnAudit(entity);
        // Only a count in progress can be unaudited; a finished count must go through UnFinish
        // first.
        if (entity.StockCountStatus != StockCountStatus.盘点中)
            throw Oops.Bah(StkErrorCode.StkStockCount1001, entity.BillNo);
        // The system lines and the barcodes counted against them go with the count.
        Rep.Context.Deleteable<StkStockCountEntry>().Where(u => u.Id == entity.Id && u.IsSystem).ExecuteCommand();
        // Lines with IsSystem false stay on the bill, but every barcode log of the bill is
        // removed.
        Rep.Context.Deleteable<StkStockCountBarcodeLog>().Where(u => u.StockCountId == entity.Id).ExecuteCommand();
        entity.StockCountStatus = StockCountStatus.New;
    }

    /// <summary>
    /// Loads the bill with its lines and throws unless it is approved and still counting; when no
    /// bill is found, the error reports the id instead of a bill number.
    /// </summary>
    private StkStockCount GetCounting(long id)
    {
        var entity = Rep.AsQueryable().Includes(u => u.Entries).First(u => u.Id == id);
        if (entity == null || entity.DocumentStatus != DocumentStatus.Approved || entity.StockCountStatus != StockCountStatus.盘点中)
            throw Oops.Bah(StkErrorCode.StkStockCount1001, entity?.BillNo ?? id.ToString());
        return entity;
    }

    /// <summary>
    /// Count entry: sets the counted quantity of existing lines and adds lines found during the count.
    /// </summary>
    [HttpPost("countInput")]
    [UnitOfWork]
    public Task CountInput(StkStockCountCountSaveInput input)
    {
        // A null Id becomes 0, which matches no bill, so GetCounting throws.
        var entity = GetCounting(input.Id.GetValueOrDefault());
        foreach (var detail in input.Details ?? [])
        {
            // An entry id that is not on this bill fails the whole request.
            var entry = entity.Entries.FirstOrDefault(u => u.EntryId == detail.EntryId) ?? throw Oops.Bah(StkErrorCode.StkStockCount1002, entity.BillNo, detail.EntryId);
            entry.CountQty = detail.CountQty;
            SetCounted(entry);
        }
        // Added lines continue from the highest existing Seq; a maximum of 12 gives 13, 14, and so
        // on.
        var seq = entity.Entries.Count == 0 ? 0 : entity.Entries.Max(u => u.Seq);
        var addEntries = (input.AddEntries ?? []).Select(u =>
        {
            if (u.MaterialId == 0) throw Oops.Bah(StkErrorCode.Stk1020);
            if (u.UnitId == 0) throw Oops.Bah(StkErrorCode.Stk1021);
            if (u.OwnerId == 0) throw Oops.Bah(StkErrorCode.Stk1022);
            // A counted line needs a location, but its area is not checked.
            if (u.WhLocId == 0) throw Oops.Bah(StkErrorCode.Stk1006);
            u.Id = entity.Id;
            u.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
            u.Seq = ++seq;
            // With no book quantity, everything counted becomes gain: CountQty 5 gives GainQty 5.
            u.AcctQty = 0;
            u.IsSystem = false;
            SetCounted(u);
            return u;
        }).ToList();
        // Every loaded line is written back, including lines this input did not touch.
        Rep.Context.Updateable(entity.Entries).ExecuteCommand();
        if (addEntries.Count > 0)
            Rep.Context.Insertable(addEntries).ExecuteCommand();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Recomputes gain and loss and stamps the current user and local time on the line.
    /// </summary>
    private void SetCounted(StkStockCountEntry entry)
    {
        CalcGainLoss(entry);
        entry.CountUserId = CurUserId;
        entry.CountUserName = CurUserName;
        entry.CountTime = DateTime.Now;
    }

    /// <summary>
    /// Handheld count submit: the scanned barcodes are logged against their count lines, and each line's
    /// counted quantity becomes the total of its logged barcodes.
    /// </summary>
    [HttpPost("submit")]
    [UnitOfWork]
    public Task Submit(StkStockCountSubmitInput input)
    {
        var entity = GetCounting(input.StockCountId);
        // The barcode ids are deduplicated across all details so that each barcode is loaded once;
        // a barcode that is not found still gets a log, with a null Barcode text.
        var barcodeIds = input.Details.SelectMany(u => u.DetailInfos).Select(u => u.BarcodeId).Distinct().ToList();
        var barcodes = Rep.Context.Queryable<BdBarcode>().Where(u => barcodeIds.Contains(u.Id)).ToList();
        var logs = new List<StkStockCountBarcodeLog>();
        foreach (var detail in input.Details)
        {
            // Area and location on each log come from the scanned detail, while material and batch
            // come from the count line.
            var entry = entity.Entries.FirstOrDefault(u => u.EntryId == detail.StockCountEntryId) ?? throw Oops.Bah(StkErrorCode.StkStockCount1002, entity.BillNo, detail.StockCountEntryId);
            foreach (var info in detail.DetailInfos)
            {
                var barcode = barcodes.FirstOrDefault(u => u.Id == info.BarcodeId);
                logs.Add(new StkStockCountBarcodeLog
                {
                    StockCountId = entity.Id,
                    StockCountEntryId = entry.EntryId,
                    BarcodeId = info.BarcodeId,
                    Barcode = barcode?.Barcode,
                    MaterialId = entry.MaterialId,
                    BatchNo = entry.BatchNo,
                    WhAreaId = detail.WhAreaId,
                    WhLocId = detail.WhLocId,
                    Qty = info.Qty,
                    CountUserName = CurUserName,
                    CountTime = DateTime.Now,
                    CreateTime = DateTime.Now,
                    CreateUserId = CurUserId,
                    CreateUserName = CurUserName,
                });
            }
        }
        // A barcode counted again replaces its earlier log.
        Rep.Context.Deleteable<StkStockCountBarcodeLog>().Where(u => u.StockCountId == entity.Id && barcodeIds.Contains(u.BarcodeId)).ExecuteCommand();
        Rep.Context.Insertable(logs).ExecuteCommand();
        // Every log of the bill is reloaded so that each line's total includes barcodes from
        // earlier submits.
        var allLogs = Rep.Context.Queryable<StkStockCountBarcodeLog>().Where(u => u.StockCountId == entity.Id).ToList();
        // Only the lines named in this input are recomputed; for example, logs of 4 and 6 give a
        // CountQty of 10.
        foreach (var entry in entity.Entries.Where(u => input.Details.Any(p => p.StockCountEntryId == u.EntryId)))
        {
            entry.CountQty = allLogs.Where(u => u.StockCountEntryId == entry.EntryId).Sum(u => u.Qty);
            SetCounted(entry);
        }
        Rep.Context.Updateable(entity.Entries).ExecuteCommand();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Count finish: gains are added to stock and losses taken from it.
    /// </summary>
    [HttpPost("finish")]
    public Task<List<ExecResult>> Finish(IdsInput input)
    {
        // Each id runs separately inside ExecActions, which produces a result per id.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = GetCounting(id);
            // Passing IsNoTran opens a transaction only when the connection is not already inside
            // one.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // Lines with neither gain nor loss are skipped, and Qty is signed: GainQty 0 with
            // LossQty 3 gives -3, logged as StockCountLoss.
            var invChanges = entity.Entries.Where(u => u.GainQty != 0 || u.LossQty != 0).Select(u => new StkInvChange
            {
                InvLogType = u.GainQty > 0 ? StkInvLogType.StockCountGain : StkInvLogType.StockCountLoss,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = u.GainQty - u.LossQty,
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
            }).ToList();
            if (invChanges.Count > 0)
                InventoryService.UpdateInventory(invChanges, "盘点结束", true);
            entity.StockCountStatus = StockCountStatus.盘点结束;
            Rep.Update(entity);
            uow.Commit();
            // The localized message becomes this id's success text.
            return (string)L.Text["单据: {0} 盘点结束成功", entity.BillNo];
        }));
    }

    /// <summary>
    /// Count unfinish: the gains and losses booked by finish are taken back and counting resumes.
    /// </summary>
    [HttpPost("unFinish")]
    public Task<List<ExecResult>> UnFinish(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = Rep.GetFirst(u => u.Id == id) ?? throw Oops.Bah(BaseErrorCode.Base1000, id);
            // Only a finished count can be reopened.
            if (entity.StockCountStatus != StockCountStatus.盘点结束)
                throw Oops.Bah(StkErrorCode.StkStockCount1003, entity.BillNo);
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // A finish that booked no changes left no logs, so there is nothing to roll back.
            if (Rep.Context.Queryable<StkInventoryLog>().Any(u => u.RelBillKey == EntityName && u.RelBillId == entity.Id && u.GroupName == "盘点结束"))
                InventoryService.RollbackInventory(EntityName, entity.Id, "盘点结束");
            entity.StockCountStatus = StockCountStatus.盘点中;
            Rep.Update(entity);
            uow.Commit();
            return (string)L.Text["单据: {0} 反盘点结束成功", entity.BillNo];
        }));
    }
}
