/*
 * Manages cycle-count bills, each recording one material, batch, location and owner with a book
 * quantity and a counted quantity, from which gain and loss are derived. Submit replaces any open
 * bill with the same key by unauditing and cancelling it, then adds and audits a fresh bill.
 * Finish closes audited open bills, writes barcode change records, and creates, audits and pushes
 * one loss and one gain stock adjustment bill. UnFinish reopens a closed bill and rolls back its
 * barcode changes, but only while no adjustment entry refers to it. PageAsync lists bills with
 * joined master data under warehouse, area and owner data filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Furion.Localization;
using Magicodes.IE.Core;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

using Yitter.IdGenerator;
using Lanvirex.Core.Extension;
using SqlSugar;
using Furion.DataEncryption;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application.Proj;

/// <summary>
/// 循环盘点服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjStockCycle", Order = 100)]
public class ProjStockCycleService : BaseBillService<ProjStockCycle, ProjStockCycleInput, Dictionary<string, object>>
{
    /// <summary>
    /// Resolved from the service provider. Used to write barcode change records in Finish and to
    /// roll them back in UnFinish.
    /// </summary>
    private BdBarcodeService _barcodeService;
    private readonly StkAdjustmentService _adjustmentService;
    /// <summary>
    /// Key written as the source bill key on adjustment entries and as the related bill key on
    /// barcode changes. UnFinish searches adjustment entries by this same key, so the two must stay
    /// equal.
    /// </summary>
    protected string EntityName => "ProjStockCycle";
    public ProjStockCycleService(IServiceProvider serviceProvider, SqlSugarRepository<ProjStockCycle> rep) : base(serviceProvider, rep)
    {
        _barcodeService = serviceProvider.GetService<BdBarcodeService>();
        _adjustmentService = serviceProvider.GetService<StkAdjustmentService>();
    }

    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjStockCycleInput input)
    {
        // Adds warehouse, area and owner data filters on the bill's own columns. The query below
        // runs through this client so that those filters apply to it.
        var client = Rep.Context
            .AddWarehouseFilter<ProjStockCycle>(ServiceProvider, u => u.WarehouseId)
            .AddWhAreaFilter<ProjStockCycle>(ServiceProvider, u => u.WhAreaId)
            .AddOwnerFilter<ProjStockCycle>(ServiceProvider, u => u.OwnerId);

        // The join lambdas bind by position, not by name. In the filters written as (t, w, m, c,
        // l, u, c1, o1), c is the warehouse area, c1 the container and o1 the owner. The string
        // "like" filters pass the input unchanged, so without wildcards from the caller they match
        // the whole value exactly.
        var query = Rep.AsQueryable()
            .LeftJoin<BdWarehouse>((t, w) => t.WarehouseId == w.Id)
            .LeftJoin<BdMaterial>((t, w, m) => t.MaterialId == m.Id)
            .LeftJoin<BdWhArea>((t, w, m, a) => t.WhAreaId == a.Id)
            .LeftJoin<BdWhLoc>((t, w, m, a, l) => t.WhLocId == l.Id)
            .LeftJoin<BdUnit>((t, w, m, a, l, u) => t.UnitId == u.Id)
            .LeftJoin<BdContainer>((t, w, m, a, l, u, c) => t.ContainerId == c.Id)
            .LeftJoin<BdOwner>((t, w, m, a, l, u, c, o) => t.OwnerId == o.Id)
            .WhereIF(!string.IsNullOrEmpty(input.BillNo), "t.BillNo like @BillNo", new { BillNo = input.BillNo })
            .WhereIF(input.DocumentStatus.HasValue, (t, w, m, a, l, u, c, o) => t.DocumentStatus == input.DocumentStatus)
            .WhereIF(input.Status.HasValue, (t, w, m, a, l, u, c, o) => t.Status == input.Status)
            .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t, w, m, c, l, u, c1, o1) => w.Number.Contains(input.WarehouseNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WarehouseName), (t, w, m, c, l, u, c1, o1) => w.Name.Contains(input.WarehouseName))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), "m.Number like @MaterialNumber", new { MaterialNumber = input.MaterialNumber })
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t, w, m, c, l, u, c1, o1) => m.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), "t.BatchNo like @BatchNo", new { BatchNo = input.BatchNo })
            .WhereIF(!string.IsNullOrEmpty(input.WhAreaNumber), (t, w, m, c, l, u, c1, o1) => c.Number.Contains(input.WhAreaNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WhAreaName), (t, w, m, c, l, u, c1, o1) => c.Name.Contains(input.WhAreaName))
            .WhereIF(!string.IsNullOrEmpty(input.WhLocNumber), "l.Number like @WhLocNumber", new { WhLocNumber = input.WhLocNumber })
            .WhereIF(!string.IsNullOrEmpty(input.WhLocName), "l.Name like @WhLocName", new { WhLocName = input.WhLocName })
            .WhereIF(!string.IsNullOrEmpty(input.OwnerNumber), (t, w, m, c, l, u, c1, o1) => o1.Number.Contains(input.OwnerNumber))
            .WhereIF(!string.IsNullOrEmpty(input.OwnerName), (t, w, m, c, l, u, c1, o1) => o1.Name.Contains(input.OwnerName))
            .WhereIF(input.CreateTimeBegin.HasValue, (t, w, m, a, l, u, c, o) => t.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, (t, w, m, a, l, u, c, o) => t.CreateTime <= input.CreateTimeEnd)
            .WhereIF(input.CancelTimeBegin.HasValue, (t, w, m, a, l, u, c, o) => t.CancelTime >= input.CancelTimeBegin)
            .WhereIF(input.CancelTimeEnd.HasValue, (t, w, m, a, l, u, c, o) => t.CancelTime <= input.CancelTimeEnd)
            .WhereIF(input.IsCancel.HasValue, (t, w, m, a, l, u, c, o) => input.IsCancel == t.IsCancel)
            .Select<object>((t, w, m, a, l, u, c, o) => new
            {
                t.Id,

                t.BillNo,
                t.DocumentStatus,
                t.Status,

                WarehouseNumber = w.Number,
                WarehouseName = w.Name,
                t.PushFlag,

                MaterialNumber = m.Number,
                MaterialName = m.Name,

                t.BatchNo,
                t.ProduceDate,
                t.ExpiryDate,
                WhAreaNumber = a.Number,
                WhAreaName = a.Name,

                WhLocNumber = l.Number,
                WhLocName = l.Name,
                t.AcctQty,
                t.CountQty,
                t.GainQty,
                t.LossQty,
                UnitNumber = u.Number,
                m.StdPrice,
                UnitName = u.Name,
                ContainerNumber = c.Number,
                OwnerNumber = o.Number,
                OwnerName = o.Name,

                t.CreateTime,
                t.CreateUserName,
                t.UpdateTime,
                t.UpdateUserName,
                t.IsCancel,
                t.CancelTime,
                t.CancelUserName,
            });

        // Sorting comes from the input with Id as the fallback field. Paging uses input.Page and
        // input.PageSize.
        return await client.Queryable(query)
            .OrderBuilder(input, "", "Id", true)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    protected override void OnBeforeAdd(ProjStockCycle entity)
    {
        // The base hook runs first, then the shared validation, so every add goes through
        // BeforeSaveHandle.
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }
    protected override void OnBeforeUpdate(ProjStockCycle entity)
    {
        // Updates get the same validation as adds.
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Checks run in a fixed order and throw on the first failure. A bill missing both warehouse
    /// and material therefore reports only the warehouse error. Ids of zero count as not set.
    /// </summary>
    private void BeforeSaveHandle(ProjStockCycle entity)
    {
        if (entity.WarehouseId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1023);
        }
        if (entity.MaterialId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1020);
        }
        if (entity.UnitId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1021);
        }
        if (entity.OwnerId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1022);
        }
        if (entity.WhAreaId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1005);
        }
        // 库位
        if (entity.WhLocId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1006);
        }
        // Loads the material so that its batch and shelf-life flags can be checked against the
        // bill.
        var m = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol(false).First(u => u.Id == entity.MaterialId);
        // A batch number is required exactly when the material is batch-managed. A batch-managed
        // material with an empty batch fails here, and a plain material that has a batch fails on
        // the next check.
        if (m.IsBatchManage && string.IsNullOrEmpty(entity.BatchNo))
        {
            throw Oops.Bah(StkErrorCode.Stk1001, m.Number);
        }
        if (!m.IsBatchManage && !string.IsNullOrEmpty(entity.BatchNo))
        {
            throw Oops.Bah(StkErrorCode.Stk1002, m.Number);
        }
        // Materials with shelf-life control need both dates. The produce date is checked before
        // the expiry date.
        if (m.IsKfPeriod)
        { // 生产日期
            if (!entity.ProduceDate.HasValue)
            {
                throw Oops.Bah(StkErrorCode.Stk1003, m.Number);
            }
        }
        if (m.IsKfPeriod)
        { // 失效日期
            if (!entity.ExpiryDate.HasValue)
            {
                throw Oops.Bah(StkErrorCode.Stk1004, m.Number);
            }
        }
    }

    /// <summary>
    /// 提交一条列表项数据
    /// </summary>
    /// <returns></returns>
    [NonAction]
    public async Task<ProjStockCycle> Submit(ProjStockCycleSubmitInput input)
    {
        // The cancellation of the old bill and the addition of the new bill are committed together
        // at the end. An exception thrown before Commit leaves this unit uncommitted.
        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // 原库中物料、库位、货主、批号相同的未结束盘点单据进行覆盖
        var existsCycleStock = await Rep.GetFirstAsync((u => u.IsCancel == false && u.Status == ProjStockCycleStatus.N
            && u.MaterialId == input.MaterialId && u.BatchNo == input.BatchNo && u.WhLocId == input.WhLocId && u.OwnerId == input.OwnerId));
        // An open bill matches on material, batch, location and owner, and must not be cancelled
        // and must have status N. The warehouse is not part of the key because the location
        // already implies it.
        var entity = existsCycleStock;
        if (entity != null)
        {
            // 如果单据已经审核则先反审核
            if (entity.DocumentStatus == DocumentStatus.Approved)
            {
                // An approved bill is unaudited first so that the cancel below can act on it. A
                // failure message from the unaudit is rethrown as the error.
                var resultUnAudit = await UnAuditAsync(new IdsInput() { Ids = new List<long> { entity.Id } });
                if (!resultUnAudit.First().IsSuccess)
                    throw Oops.Bah(resultUnAudit.First().Message);
            }
            // 作废单据
            var resultCancel = await CancelAsync(new IdsInput() { Ids = new List<long> { entity.Id } });
            // The old bill is kept as a cancelled record rather than deleted. The replacement is
            // always a new bill with a new id.
            if (!resultCancel.First().IsSuccess)
                throw Oops.Bah(resultCancel.First().Message);
        }
        // Warehouse and area come from the location record, not from the input.
        var whLoc = await Rep.Context.Queryable<BdWhLoc>().Where(u => u.Id == input.WhLocId).FirstAsync();

        // All barcodes named in the input are loaded in a single query and matched in memory
        // below.
        var barcodes = await Rep.Context.Queryable<BdBarcode>()
            .Where(u => input.Barcodes.Select(p => p.BarcodeId).Contains(u.Id))
            .ToListAsync();

        // Gain and loss are both non-negative and at most one is non-zero. With book 10 and count
        // 12, gain is 2 and loss 0. With book 10 and count 7, gain is 0 and loss 3. Equal
        // quantities give 0 for both.
        var data = new ProjStockCycle
        {
            Id = YitIdHelper.NextId(),
            WarehouseId = whLoc.WarehouseId,
            PushFlag = PushFlag.N,
            MaterialId = input.MaterialId,
            BatchNo = input.BatchNo,
            ProduceDate = input.ProduceDate,
            ExpiryDate = input.ExpiryDate,
            WhAreaId = whLoc.WhAreaId,
            WhLocId = whLoc.Id,
            ContainerId = null,
            AcctQty = input.AcctQty,
            CountQty = input.CountQty,
            GainQty = input.CountQty > input.AcctQty ? input.CountQty - input.AcctQty : 0,
            LossQty = input.AcctQty > input.CountQty ? input.AcctQty - input.CountQty : 0,
            UnitId = input.UnitId,
            OwnerId = input.OwnerId,
            BarcodeEntries = input.Barcodes.Select((u, i) =>
            {
                // Material, batch and quantity come from the stored barcode, not from the input.
                // Seq follows input order starting at 1. First throws if an input barcode id was
                // not found.
                var barcode = barcodes.First(p => p.Id == u.BarcodeId);
                return new ProjStockCycleBarcodeEntry()
                {
                    Seq = i + 1,
                    BarcodeId = barcode.Id,
                    ContainerId = null,
                    MaterialId = barcode.MaterialId,
                    BatchNo = barcode.BatchNo,
                    Qty = barcode.Qty
                };
            }).ToList()
        };
        // 添加
        await AddAsync(data);
        // 审核
        var resultAudit = await AuditAsync(new IdsInput() { Ids = new List<long> { data.Id } });
        // The new bill is audited immediately, which puts it in the approved state that Finish
        // requires.
        if (!resultAudit.First().IsSuccess)
            throw Oops.Bah(resultAudit.First().Message);

        uow.Commit();
        // The saved bill is read back so the caller gets the stored values.
        return await InnerGetAsync(u => u.Id == data.Id);
    }


    [HttpPost("finish")]
    public async Task<string> Finish(IdsInput input)
    {
        // 只处理已审核成功单据
        if (input.Ids.Count == 0)
        {
            // An empty id list returns an empty message without touching the database.
            return "";
        }
        var entities = await Rep.Context.Queryable<ProjStockCycle>().IncludeNavCol(false).Where(u => input.Ids.Contains(u.Id)).ToListAsync();
        // The whole request is rejected if any loaded bill is unapproved, already finished or
        // cancelled. Ids that match no bill are simply absent from the list.
        if (entities.Any(u => u.DocumentStatus != DocumentStatus.Approved || u.Status != ProjStockCycleStatus.N || u.IsCancel == true))
        {
            throw Oops.Bah(ProjErrorCode.ProjStockCycle1001);
        }
        var warehouseIds = entities.Select(u => u.WarehouseId).Distinct();
        // Both adjustment bills take their single warehouse from the first bill, so mixed
        // warehouses are refused up front.
        if (warehouseIds.Count() > 1)
        {
            throw Oops.Bah(ProjErrorCode.ProjStockCycle1002);
        }
        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // Barcodes for all bills are loaded once and shared by every UpdateBarcodeInfo call in the
        // loop.
        var barcodeIds = entities.SelectMany(u => u.BarcodeEntries.Select(p => p.BarcodeId)).ToList();

        var barcodes = await Rep.Context.Queryable<BdBarcode>()
            .Where(u => barcodeIds.Contains(u.Id))
            .ToListAsync();

        // 更新状态
        foreach (var entity in entities)
        {
            // Status Y marks the count as finished. UnFinish only accepts bills in this status.
            entity.Status = ProjStockCycleStatus.Y;
            await Rep.UpdateAsync(entity);
            UpdateBarcodeInfo(entity, barcodes);
        }
        // The success message lists every bill number, joined with commas.
        var returnMessages = new List<string>() { L.Text["单据: {0} 盘点结束成功", string.Join(",", entities.Select(u => u.BillNo))] };


        // 生成盘亏调整单
        var adjustmentLoss = CreateAdjustmentLoss(entities);
        // The loss bill is created before the gain bill. Each one is audited and then pushed, and
        // a failed audit throws before the commit.
        if (adjustmentLoss != null)
        {
            returnMessages.Add(L.Text["生成盘亏库存调整单：{0}", adjustmentLoss.BillNo]);
            var result = await _adjustmentService.AuditAsync(new IdsInput() { Ids = new List<long> { adjustmentLoss.Id } });
            if (!result.First().IsSuccess)
                throw Oops.Bah(result.First().Message);
            await _adjustmentService.Push(new IdsInput() { Ids = new List<long> { adjustmentLoss.Id } });
        }
        // 生成盘盈调整单
        var adjustmentGain = CreateAdjustmentGain(entities);
        // Same sequence as for losses, using positive quantities.
        if (adjustmentGain != null)
        {
            returnMessages.Add(L.Text["生成盘盈库存调整单：{0}", adjustmentGain.BillNo]);
            var result = await _adjustmentService.AuditAsync(new IdsInput() { Ids = new List<long> { adjustmentGain.Id } });
            if (!result.First().IsSuccess)
                throw Oops.Bah(result.First().Message);
            await _adjustmentService.Push(new IdsInput() { Ids = new List<long> { adjustmentGain.Id } });
        }

        uow.Commit();
        // One message per step, joined with ", ".
        return string.Join(", ", returnMessages);
    }

    [HttpPost("unFinish")]
    public Task<List<ExecResult>> UnFinish(IdsInput input)
    {
        // Each id is handled separately by ExecActions, which yields one result per id. The work
        // runs synchronously and is wrapped in a completed task.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (entity == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }
            // Only finished bills can be reopened. A missing bill throws the generic not-found
            // error with its id.
            if (entity.Status != ProjStockCycleStatus.Y)
            {
                throw Oops.Bah(ProjErrorCode.ProjStockCycle1003, entity.BillNo);
            }
            // A bill that produced any adjustment entry cannot be reopened. Bills with zero gain
            // and loss produce none, so they can always be reopened.
            var used = Rep.Context.Queryable<StkAdjustmentEntry>().Any(u => u.SrcBillKey == this.EntityName && u.SrcBillId == id);
            if (used)
            {
                throw Oops.Bah(ProjErrorCode.ProjStockCycle1004, entity.BillNo);
            }

            // Each id gets its own unit, so one failing id does not affect the others.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // 更新状态
            entity.Status = ProjStockCycleStatus.N;
            Rep.Update(entity);

            // Removes the barcode changes recorded under this entity key and bill id.
            _barcodeService.RollbackBarcodeInfo(this.EntityName, id);

            uow.Commit();
            return L.Text["单据: {0} 反盘点结束成功", entity.BillNo];
        }));
    }

    /// <summary>
    /// Builds one barcode change per barcode entry. The quantity comes from the entry, the source
    /// area and location from the barcode's current place, and the destination from the bill's
    /// area, location and owner.
    /// </summary>
    private void UpdateBarcodeInfo(ProjStockCycle entity, List<BdBarcode> barcodes)
    {
        var barcodeChanges = entity.BarcodeEntries.Select(u =>
        {
            // Throws if an entry's barcode was not among those loaded by Finish.
            var barcode = barcodes.First(p => p.Id == u.BarcodeId);
            return new BdBarcodeChange
            {
                OpTranId = null,
                BarcodeId = u.BarcodeId,
                OpQty = u.Qty,
                CurStatus = barcode.Status,
                BatchNo = barcode.BatchNo,
                ProduceDate = barcode.ProduceDate,
                ExpiryDate = barcode.ExpiryDate,
                RelBillKey = this.EntityName,
                RelBillId = u.Id,
                RelBillEntryId = null,
                RelBillNo = entity.BillNo,
                RelBillType = null,
                RelBillEntrySeq = null,
                SrcWhAreaId = barcode.WhAreaId,
                SrcWhLocId = barcode.WhLocId,

                DestWhAreaId = entity.WhAreaId,
                DestWhLocId = entity.WhLocId,
                DestOwnerId = entity.OwnerId,

                SrcBillKey = null,
                SrcBillType = null,
                SrcBillId = null,
                SrcBillEntryId = null,
                SrcBillNo = null,
                SrcBillEntrySeq = null,

            };
        }).ToList();
        // All changes for one bill are sent in a single call.
        _barcodeService.UpdateBarcodeInfo(barcodeChanges);
    }

    /// <summary>
    /// 生成库存调整单
    /// </summary>
    private StkAdjustment CreateAdjustmentGain(List<ProjStockCycle> entities)
    {
        // Returns null when no bill has a gain, and Finish then skips the gain bill.
        if (entities.All(u => u.GainQty == 0))
        {
            return null;
        }
        // Draft bill of type KCPY dated today. The warehouse comes from the first bill, which
        // Finish has checked is shared by all of them.
        var data = new StkAdjustment
        {
            Memo = null,
            EsBillNo = null,
            EsId = null,

            Date = System.DateTime.Now.Date,
            DocumentStatus = DocumentStatus.Draft,
            BillType = "KCPY",
            WarehouseId = entities.First().WarehouseId,
            DepartmentId = null,
            PushFlag = PushFlag.N,

            Entries = entities.Where(u => u.GainQty > 0).Select((u, index) =>
            {
                // Quantities are positive here. Seq counts only bills with a gain, so it runs 1,
                // 2, … with no gaps. Packing quantity rounds up: 3 × 0.5 = 1.5 becomes 2.
                var Qty = u.GainQty;
                return new StkAdjustmentEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Seq = index + 1,
                    EsEntryId = null,

                    MaterialId = u.MaterialId,
                    BatchNo = u.BatchNo,
                    ProduceDate = u.ProduceDate,
                    ExpiryDate = u.ExpiryDate,
                    WhAreaId = u.WhAreaId,
                    WhLocId = u.WhLocId,
                    Qty = Qty,
                    UnitId = u.UnitId,
                    ContainerId = u.ContainerId,
                    OwnerId = u.OwnerId,
                    GrossWeight = Qty * u.Material.GrossWeight,
                    PackingVolume = Qty * u.Material.PackingVolume,
                    PackingQty = Math.Ceiling(Qty * u.Material.StdPackingQty),

                    SrcBillKey = this.EntityName,
                    SrcBillNo = u.BillNo,
                    SrcBillEntrySeq = null,
                    SrcBillId = u.Id,
                    SrcBillEntryId = null,

                    EntryMemo = null,

                    BarcodeEntries = null,
                };
            }).ToList()
        };
        // AddAsync returns the new id, waited on synchronously. The bill is then reread so that
        // its generated BillNo is available for the message.
        var adjustmentId = _adjustmentService.AddAsync(data).GetAwaiter().GetResult();
        return _adjustmentService.Rep.GetFirst(u => u.Id == adjustmentId);
    }

    /// <summary>
    /// 生成库存调整单
    /// </summary>
    private StkAdjustment CreateAdjustmentLoss(List<ProjStockCycle> entities)
    {
        // Returns null when no bill has a loss.
        if (entities.All(u => u.LossQty == 0))
        {
            return null;
        }
        var data = new StkAdjustment
        {
            Memo = null,
            EsBillNo = null,
            EsId = null,

            Date = System.DateTime.Now.Date,
            DocumentStatus = DocumentStatus.Draft,
            BillType = "KCPK",
            WarehouseId = entities.First().WarehouseId,
            DepartmentId = null,
            PushFlag = PushFlag.N,


            Entries = entities.Where(u => u.LossQty > 0).Select((u, index) =>
            {
                // Losses become negative quantities, so weight and volume are negative too.
                // Math.Ceiling rounds toward zero for negatives: loss 3 with StdPackingQty 0.5
                // gives −1.5, which becomes −1.
                var qty = -u.LossQty;
                return new StkAdjustmentEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Seq = index + 1,
                    EsEntryId = null,

                    MaterialId = u.MaterialId,
                    BatchNo = u.BatchNo,
                    ProduceDate = u.ProduceDate,
                    ExpiryDate = u.ExpiryDate,
                    WhAreaId = u.WhAreaId,
                    WhLocId = u.WhLocId,
                    Qty = qty,
                    UnitId = u.UnitId,
                    ContainerId = u.ContainerId,
                    OwnerId = u.OwnerId,
                    GrossWeight = qty * u.Material.GrossWeight,
                    PackingVolume = qty * u.Material.PackingVolume,
                    PackingQty = Math.Ceiling(qty * u.Material.StdPackingQty),

                    SrcBillKey = this.EntityName,
                    SrcBillNo = u.BillNo,
                    SrcBillEntrySeq = null,
                    SrcBillId = u.Id,
                    SrcBillEntryId = null,

                    EntryMemo = null,

                    BarcodeEntries = null,
                };
            }).ToList()
        };

        // Same add-then-reread sequence as the gain bill.
        var adjustmentId = _adjustmentService.AddAsync(data).GetAwaiter().GetResult();
        return _adjustmentService.Rep.GetFirst(u => u.Id == adjustmentId);
    }

    /// <summary>
    /// 获取差异明细
    /// </summary>
    /// <returns></returns>
    [HttpPost("getDiffQty")]
    public async Task<List<ProjStockCycle>> GetDiffQty(IdsInput input)
    {

        // Returns only the requested bills whose gain or loss is non-zero. Bills that counted
        // exactly are left out.
        return await Rep.Context.Queryable<ProjStockCycle>().IncludeNavCol(false)
            .Where(u => input.Ids.Contains(u.Id) 
            && (u.GainQty != 0 || u.LossQty != 0))
            .ToListAsync();
    }

    protected override IExportModel GetExportModel()
    {
        // Supplies the export layout used by the base service.
        return new ProjStockCycleExportModel();
    }

}
