/*
 * Runs stock freeze bills: it configures the generic custom query for them, validates bills before
 * they are added or updated, and ties the audit lifecycle to inventory, barcode, batch-trace and
 * source-bill updates. Auditing first posts one freeze change per entry to the inventory service,
 * then records barcode and batch-trace changes and refreshes source bills. Un-auditing is allowed
 * only while no entry has been unfrozen, and it rolls those records back under the same entity
 * key. Unfreezing posts negative freeze changes for each entry's remaining quantity, after which
 * RefreshStatus rebuilds entry quantities and statuses from the stored unfreeze logs.
 */
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Kingdee.CDP.WebApi.SDK;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
///     冻结单服务类
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkFreeze", Order = 100)]
public class StkFreezeService : StkBaseBillService<StkFreeze>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Key that tags everything this bill writes: the bill-type lookup, inventory changes, barcode
    /// changes, batch traces and the freeze logs that RefreshStatus reads back. Changing it would
    /// stop existing records from matching their bills.
    /// </summary>
    protected string EntityName => "StkFreeze";

    public StkFreezeService(IServiceProvider serviceProvider, SqlSugarRepository<StkFreeze> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Supplies the model used when importing freeze bills.
    /// </summary>
    protected override IImportModel GetImportModel()
    {
        return new StkFreezeImportModel();
    }

    #region 自定义查询

    /// <summary>
    /// Starts from the base columns and fills the BillType column's options with the bill types
    /// registered under EntityName, each shown by name with its number as the value. First throws
    /// if the base list has no BillType column, and the async bill-type lookup is blocked on here
    /// because this override is synchronous.
    /// </summary>
    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var columns = base.GetCustomQueryListColumns(columnInfos);
        var billTypeCol = columns.First(u => u.FieldName == nameof(StkFreeze.BillType));
        var billTypeService = ServiceProvider.GetService<StkBillTypeService>();
        var billType = billTypeService.GetBillType(EntityName).GetAwaiter().GetResult();
        billTypeCol.Options = billType.Select(u => new SelectOption { Value = u.Number, Title = u.Name }).ToList();
        return columns;
    }
    /// <summary>
    /// Search fields offered by default. Header fields use nameof on StkFreeze, while fields with
    /// the Entries_ prefix are written as literal strings. Code and name fields match with Like,
    /// status, type and push flag are chosen from a select, and Date takes a range.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var columns = new List<LiteSearchColumn>
        {
            new()
            {
                FieldName = nameof(StkFreeze.BillNo),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = nameof(StkFreeze.EsBillNo),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = nameof(StkFreeze.DocumentStatus),
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new()
            {
                FieldName = nameof(StkFreeze.Date),
                Op = DataQueryOp.Between,
                InputCtrl = InputCtrlType.DateRange
            },
            new()
            {
                FieldName = nameof(StkFreeze.BillType),
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new()
            {
                FieldName = nameof(StkFreeze.WarehouseNumber),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = nameof(StkFreeze.WarehouseName),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = nameof(StkFreeze.DepartmentNumber),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = nameof(StkFreeze.DepartmentName),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_MaterialNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_MaterialName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_BatchNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_WhAreaNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_WhAreaName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_WhLocNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_WhLocName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_ContainerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_OwnerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_OwnerName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_SrcBillNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = nameof(StkFreeze.PushFlag),
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            }
        };
        return columns;
    }

    /// <summary>
    /// Default result columns, in display order: header fields first, then the Entries_ fields,
    /// then the create, update and cancel audit fields.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var names = new List<string>
        {
            nameof(StkFreeze.BillNo),
            nameof(StkFreeze.DocumentStatus),
            nameof(StkFreeze.Date),
            nameof(StkFreeze.BillType),
            nameof(StkFreeze.WarehouseNumber),
            nameof(StkFreeze.WarehouseName),
            nameof(StkFreeze.DepartmentNumber),
            nameof(StkFreeze.DepartmentName),
            nameof(StkFreeze.PushFlag),
            nameof(StkFreeze.EsBillNo),
            "Entries_Seq",
            "Entries_EntryStatus",
            "Entries_MaterialNumber",
            "Entries_MaterialName",
            "Entries_BatchNo",
            "Entries_ProduceDate",
            "Entries_ExpiryDate",
            "Entries_WhAreaNumber",
            "Entries_WhAreaName",
            "Entries_WhLocNumber",
            "Entries_WhLocName",
            "Entries_Qty",
            "Entries_UnFreezeQty",
            "Entries_RemainUnFreezeQty",
            "Entries_UnitNumber",
            "Entries_UnitName",
            "Entries_ContainerNumber",
            "Entries_OwnerNumber",
            "Entries_OwnerName",
            "Entries_AuxPropValueNumber",
            "Entries_AuxPropValueName",
            "Entries_SrcBillNo",
            "Entries_SrcBillEntrySeq",
            "Entries_EntryMemo",
            nameof(StkFreeze.CreateTime),
            nameof(StkFreeze.CreateUserName),
            nameof(StkFreeze.UpdateTime),
            nameof(StkFreeze.UpdateUserName),
            nameof(StkFreeze.IsCancel),
            nameof(StkFreeze.CancelTime),
            nameof(StkFreeze.CancelUserName)
        };
        return names;
    }


    /// <summary>
    /// The warehouse, warehouse-area and owner filter extensions are added to the query before the
    /// base class handles the page.
    /// </summary>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider);
        query.AddWhAreaFilter(columnInfos, ServiceProvider);
        query.AddOwnerFilter(columnInfos, ServiceProvider);
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
    #endregion

    /// <summary>
    /// Add and update share the same validation, which runs after the base class's own checks.
    /// </summary>
    protected override void OnBeforeAdd(StkFreeze entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkFreeze entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Header rules come first: a warehouse is required, and BillType must be a number registered
    /// for this entity. A bill whose Entries is null passes with no entry checks at all.
    /// </summary>
    private void BeforeSaveHandle(StkFreeze entity)
    {
        if (entity.WarehouseId == 0)
            throw Oops.Bah(StkErrorCode.Stk1023);
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);

        if (entity.Entries == null)
            return;
        //自动填充保存属性
        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkFreezeEntry.MaterialId), nameof(StkFreezeEntry.AuxPropValueId), nameof(StkFreezeEntry.AuxPropValue));
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        // Materials for all distinct ids are loaded in one query, so the loop below does no
        // per-entry lookups.
        var materials = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where(u => materialIds.Contains(u.Id)).ToList();

        foreach (var entry in entity.Entries)
        {
            // The remainder is set before the entry is validated. For example, Qty 10 with
            // UnFreezeQty 3 stores RemainUnFreezeQty 7.
            entry.RemainUnFreezeQty = entry.Qty - entry.UnFreezeQty;
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);
            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);
            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);
            // Only zero is rejected, so a negative Qty passes; the barcode check below compares
            // against its absolute value.
            if (entry.Qty == 0)
                throw Oops.Bah(StkErrorCode.Stk1014);
            if (entry.WhAreaId == 0)
                throw Oops.Bah(StkErrorCode.Stk1005);
            if (entry.WhLocId == 0)
                throw Oops.Bah(StkErrorCode.Stk1006);
            // A zero MaterialId is already rejected above. A nonzero id with no matching material
            // makes First throw an InvalidOperationException rather than a coded error.
            var material = materials.First(u => u.Id == entry.MaterialId);
            // Batch-managed materials must carry a batch number, and all other materials must not
            // carry one.
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            // Materials with IsKfPeriod need both a produce date and an expiry date; each missing
            // date raises its own error code.
            if (material.IsKfPeriod)
            {
                if (entry.ProduceDate == null)
                    throw Oops.Bah(StkErrorCode.Stk1003, material.Number);
            }
            if (material.IsKfPeriod)
            {
                if (entry.ExpiryDate == null)
                    throw Oops.Bah(StkErrorCode.Stk1004, material.Number);
            }
            // New entries get an id from the Yitter generator here, before the barcode rows below
            // copy it into RelEntryId.
            if (entry.EntryId == 0)
                entry.EntryId = YitIdHelper.NextId();
            
            if (entry.BarcodeEntries?.Count > 0)
            {
                // A barcode may appear only once per entry, and the error lists every duplicated
                // id.
                var dupBarcodeIds = entry.BarcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                if (dupBarcodeIds.Count > 0)
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", dupBarcodeIds));
                var barcodeQtySum = entry.BarcodeEntries.Sum(u => u.Qty);
                // The barcode quantities must add up to the entry quantity without its sign. For
                // example, Qty -5 with barcodes of 2 and 3 passes, while 2 and 2 fails with the
                // entry's Seq.
                if (Math.Abs(entry.Qty) != barcodeQtySum)
                    throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                foreach (var item in entry.BarcodeEntries)
                {
                    item.RelEntryId = entry.EntryId;
                    item.RelEntrySeq = entry.Seq;
                }
            }
        }
    }

    /// <summary>
    /// These three helpers are handed to SrcBillRefreshStatus as delegates. This one yields each
    /// distinct, non-blank source bill key on the entries.
    /// </summary>
    private List<string> GetSrcBillKeys(StkFreeze entity)
    {
        return entity.Entries.Where(u => !string.IsNullOrWhiteSpace(u.SrcBillKey)).Select(u => u.SrcBillKey).Distinct().ToList();
    }

    /// <summary>
    /// Distinct source bill ids on entries with the given key; entries with no SrcBillId are
    /// skipped.
    /// </summary>
    private List<long> GetSrcBillIds(StkFreeze entity, string srcBillKey)
    {
        return entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillId != null).Select(u => u.SrcBillId.Value).Distinct().ToList();
    }

    /// <summary>
    /// Freeze bills supply no task ids, so an empty list is returned.
    /// </summary>
    private List<long> GetSrcTaskIds(StkFreeze entity)
    {
        return [];
    }

    /// <summary>
    /// Inventory is frozen after the base checks pass and before the audit finishes, so a failing
    /// inventory update stops the audit.
    /// </summary>
    protected override void OnBeforeAudit(StkFreeze entity)
    {
        base.OnBeforeAudit(entity);

        UpdateInventory(entity);
    }

    /// <summary>
    /// Barcode, batch-trace and source-bill updates run only once the audit has gone through.
    /// </summary>
    protected override void OnAfterAudit(StkFreeze entity)
    {
        base.OnAfterAudit(entity);

        UpdateBarcodeInfo(entity);
        UpdateBatchTrace(entity);
        SrcBillRefreshStatus(entity,GetSrcBillKeys,GetSrcBillIds,GetSrcTaskIds);
    }

    /// <summary>
    /// Un-audit is refused once the bill has been pushed, or once any entry has left 未执行, which
    /// means some of its stock has been unfrozen. Otherwise the inventory changes are rolled back
    /// using the same "审核" label that UpdateInventory received during audit.
    /// </summary>
    protected override void OnBeforeUnAudit(StkFreeze entity)
    {
        base.OnBeforeUnAudit(entity);
        if (entity.PushFlag == PushFlag.已推送)
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        //检查是否执行过解冻
        if (entity.Entries.Any(u => u.EntryStatus != StkFreezeEntryStatus.未执行))
            throw Oops.Bah(StkErrorCode.StkFreeze1003);
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    protected override void OnAfterUnAudit(StkFreeze entity)
    {
        base.OnAfterUnAudit(entity);

        // Barcode rollback runs only if some entry has barcodes, but batch traces are always
        // rolled back and the source bills are refreshed again.
        if (entity.Entries.Any(u => u.BarcodeEntries is { Count: > 0 }))
            BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
        BatchFileService.RollBatchTrace(EntityName, entity.Id);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    private void UpdateBarcodeInfo(StkFreeze entity)
    {
        // OpQty is the bill-wide total for a barcode, applied with Replace. If barcode B holds 2
        // in entry 1 and 3 in entry 2, both change rows carry OpQty 5, so each row sets the same
        // amount. Dates come from the barcode record, not from the entry.
        var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries).ToList();
        var barcodeChanges = entity.Entries.SelectMany(entry => entry.BarcodeEntries.Select(barcodeEntry => new BdBarcodeChange
        {
            OpTranId = null,
            BarcodeId = barcodeEntry.BarcodeId,
            OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId).Sum(v => v.Qty),
            OpQtyType = OpQtyType.Replace,
            CurStatus = BdBarcodeStatus.已冻结,
            BatchNo = barcodeEntry.BatchNo,
            ProduceDate = barcodeEntry.Barcode.ProduceDate,
            ExpiryDate = barcodeEntry.Barcode.ExpiryDate,
            RelBillKey = EntityName,
            RelBillId = entity.Id,
            RelBillEntryId = entry.EntryId,
            RelBillNo = entity.BillNo,
            RelBillType = entity.BillType,
            RelBillEntrySeq = entry.Seq,
            SrcWhAreaId = null,
            SrcWhLocId = null,
            DestWhAreaId = entry.WhAreaId,
            DestWhLocId = entry.WhLocId,
            SrcOwnerId = null,
            DestOwnerId = entry.OwnerId

        })).ToList();
        BarcodeService.UpdateBarcodeInfo(barcodeChanges);
    }
    private void UpdateBatchTrace(StkFreeze entity)
    {
        // One trace row per entry. BatchStatus uses the entry's loaded batch file when it is
        // present, and otherwise 正常.
        var batchChanges = entity.Entries.Select(entry => new BatchTraceInfo
        {
            BatchNo = entry.BatchNo,
            MaterialId = entry.MaterialId,
            ProduceDate = entry.ProduceDate,
            ExpiryDate = entry.ExpiryDate,
            BatchStatus = entry.BatchFile?.BatchStatus ?? BdBatchStatus.正常,
            Qty = entry.Qty,
            UnitId = entry.UnitId,
            SupplierId = null,
            CustomerId = null,
            BillKey = EntityName,
            BillNo = entity.BillNo,
            BillDate = entity.Date,
            BillType = entity.BillType,
            BillEntrySeq = entry.Seq,
            BillId = entity.Id,
            BillEntryId = entry.EntryId,
            OrderBillNo = null
        }).ToList();
        BatchFileService.BatchTrace(batchChanges);
    }

    private void UpdateInventory(StkFreeze entity)
    {
        // Each entry becomes exactly one freeze change for its full Qty at its location,
        // container, owner and auxiliary value. No source location is given, and the bill and
        // entry ids are recorded so the change can be traced and rolled back.
        var invChanges = entity.Entries.SelectMany(u => new List<StkInvChange>
        {
            new ()
            {
                InvFreezeLogType = StkInvFreezeLogType.冻结,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                FreezeQty = u.Qty,
                UnitId = u.UnitId,
                WhLocId = u.WhLocId,
                SourceWhLocId = null,
                ContainerId = u.ContainerId,
                OwnerId = u.OwnerId,
                AuxPropValueId = u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType = entity.BillType,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = null,
            }
        }).ToList();
        InventoryService.UpdateInventory(invChanges, "审核", true);
    }
    
    //库存解冻
    [HttpPost("unFreeze"), UnitOfWork]
    public async Task UnFreeze(EntryIdsInput input)
    {
        // The entries' Id is matched against bill Ids, so each requested entry leads to its bill.
        // With an empty or unknown id list, no bills are found and All is true on the empty entry
        // list, so StkFreeze1002 is thrown.
        var entryList = await Rep.Context.Queryable<StkFreezeEntry>().Where(u => input.EntryIds.Contains(u.EntryId)).ToListAsync();
        var list = await Rep.Context.Queryable<StkFreeze>().Where(u => entryList.Select(p=>p.Id).Distinct().Contains(u.Id)).ToListAsync();
        // Every bill touched must be audited. The call fails only when all requested entries are
        // already fully unfrozen; a mix is accepted.
        if (list.Any(u => u.DocumentStatus != DocumentStatus.已审核))
            throw Oops.Bah(StkErrorCode.StkFreeze1001);
        if (entryList.All(u => u.EntryStatus == StkFreezeEntryStatus.已解冻))
            throw Oops.Bah(StkErrorCode.StkFreeze1002);
        var invChanges = new List<StkInvChange>();
        // Only the remaining quantity is released, as a negative freeze. For example,
        // RemainUnFreezeQty 7 posts FreezeQty -7, and entries with nothing remaining are skipped.
        foreach (var entry in entryList.Where(u => u.RemainUnFreezeQty > 0))
        {
            var bill = list.First(u => u.Id == entry.Id);
            invChanges.Add(new StkInvChange
            {
                InvFreezeLogType = StkInvFreezeLogType.解冻,
                MaterialId = entry.MaterialId,
                BatchNo = entry.BatchNo,
                ProduceDate = entry.ProduceDate,
                ExpiryDate = entry.ExpiryDate,
                FreezeQty = -entry.RemainUnFreezeQty,
                OwnerId = entry.OwnerId,
                AuxPropValueId = entry.AuxPropValueId,
                WhLocId = entry.WhLocId,
                ContainerId = entry.ContainerId,
                UnitId = entry.UnitId,
                RelBillKey = EntityName,
                RelBillNo = bill.BillNo,
                RelBillType = bill.BillType,
                RelSeq = entry.Seq,
                RelBillId = bill.Id,
                RelBillEntryId = entry.EntryId,
                RelSourceBillNo = null,
            });
        }
        // The inventory change and the status refresh run inside the method's unit of work, so the
        // entry statuses are rebuilt from logs that include this unfreeze.
        InventoryService.UpdateInventory(invChanges, "库存解冻", true);
        RefreshStatus(list.Select(u => u.Id).Distinct().ToList());
    }

    /// <summary>
    /// Resolves bill numbers to ids and refreshes them; numbers that match no bill are dropped
    /// silently.
    /// </summary>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        var ids = Rep.Context.Queryable<StkFreeze>()
            .Where(u => billNos.Contains(u.BillNo))
            .Select(u => u.Id)
            .ToList();
        RefreshStatus(ids);
    }

    /// <summary>
    /// Recomputes each entry from the unfreeze logs rather than adjusting stored values, so running
    /// it again gives the same result.
    /// </summary>
    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        var list = Rep.Context.Queryable<StkFreeze>().Includes(u => u.Entries).Where(u => ids.Contains(u.Id)).ToList();
        //按冻结流水记录，更新分录解冻数量和状态
        foreach (var bill in list)
        {
            // Only unfreeze logs tagged with this entity and bill are read, one query per bill.
            var logs = Rep.Context.Queryable<StkInventoryFreezeLog>().Where(u => u.RelBillKey == EntityName && u.RelBillId == bill.Id && u.InvFreezeLogType == StkInvFreezeLogType.解冻).ToList();
            foreach (var entry in bill.Entries)
            {
                // Log quantities are summed without their sign. For Qty 10 with logs of -4 and -6,
                // UnFreezeQty is 10, the remainder is 0 and the entry becomes 已解冻. With only -4,
                // the remainder is 6 and the entry becomes 部分解冻. With no logs, it goes back to
                // 未执行.
                var unFreezeQty = logs.Where(u => u.RelBillEntryId == entry.EntryId).Sum(u => Math.Abs(u.Qty));
                entry.UnFreezeQty = unFreezeQty;
                entry.RemainUnFreezeQty = entry.Qty - entry.UnFreezeQty;
                if (entry.UnFreezeQty >= entry.Qty)
                {
                    entry.EntryStatus = StkFreezeEntryStatus.已解冻;
                }
                else if (entry.UnFreezeQty > 0)
                {
                    entry.EntryStatus = StkFreezeEntryStatus.部分解冻;
                }
                else
                {
                    entry.EntryStatus = StkFreezeEntryStatus.未执行;
                }
            }
            // Only the entries are written, once per bill; the bill header is left unchanged.
            Rep.Context.Updateable(bill.Entries).ExecuteCommand();
        }
    }

    [HttpGet("copyForEdit")]
    public async Task<StkFreeze> CopyForEdit([FromQuery] IdInput input)
    {
        // The bill is loaded with its navigation collections, and nothing here saves it, so the
        // caller gets an in-memory copy to edit and save as a new bill.
        var res = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
        // Identity, number, approval, cancel, update and push state are cleared so the copy starts
        // as a fresh 初始化 bill. CreateTime is set to now while the creating user is left empty.
        res.Id = 0;
        res.BillNo = null;
        res.DocumentStatus = DocumentStatus.初始化;
        res.ApproveTime = null;
        res.ApproveUserId = null;
        res.ApproveUserName = null;
        res.IsCancel = false;
        res.CancelTime = null;
        res.CancelUserId = null;
        res.CancelUserName = null;
        res.CreateTime = DateTime.Now;
        res.CreateUserId = null;
        res.CreateUserName = null;
        res.UpdateTime = null;
        res.UpdateUserId = null;
        res.UpdateUserName = null;
        res.PushFlag = PushFlag.未推送;
        foreach (var item in res.Entries)
        {
            // Each entry loses its ids and every source-bill link, so saving assigns new EntryIds
            // and the copy is not tied to the original's source documents.
            item.Id = 0;
            item.EntryId = 0;
            item.SrcBillKey = null;
            item.SrcBillNo = null;
            item.SrcBillEntrySeq = null;
            item.SrcBillId = null;
            item.SrcBillEntryId = null;
            item.UnFreezeQty = 0;
            item.RemainUnFreezeQty = item.Qty;
            // Every copied entry is given this status, with zero unfrozen quantity, the full
            // quantity remaining and no barcodes.
            item.EntryStatus = StkFreezeEntryStatus.未执行;
            item.BarcodeEntries = [];
        }
        return res;
    }

}
