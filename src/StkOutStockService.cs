/*
 * Manages outbound stock bills through save, audit, shipping, their reversals, pushing to an
 * external system, and drafting return in-notices. Saving runs BeforeSaveHandle, which validates
 * the header and each entry, assigns entry ids, attaches barcode lines, writes a tray memo and
 * then checks quantities against source out-notice lines. Audit re-checks the source lines,
 * reduces task locks and pre-in, moves stock to each entry's destination location and locks it
 * there, then writes batch trace, refreshes source bills and can ship automatically. Shipping
 * removes the locked stock and marks barcodes; cancelShip and unaudit undo this by rolling back
 * the inventory logged under the "发运" and "审核" labels. The expected order is save, audit, ship;
 * cancelShip must come before unaudit, because unaudit requires the PendingShip status.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// Outbound stock bill service on the shared bill base class. Save, audit, unaudit and query
/// behaviour comes from overrides of base hooks, and the public methods add HTTP endpoints for
/// shipping, pushing, return notices, status refresh, copying and remark edits.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkOutStock", Order = 100)]
public class StkOutStockService : StkBaseBillService<StkOutStock>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Key that ties this bill to its bill types, bill type extensions, inventory logs, batch trace
    /// and source-bill references. Rollback calls find earlier changes by this key, so it must
    /// match the RelBillKey written when inventory is updated.
    /// </summary>
    protected string EntityName => "StkOutStock";

    public StkOutStockService(IServiceProvider serviceProvider, SqlSugarRepository<StkOutStock> rep) : base(serviceProvider, rep)
    {
    }

    protected override IImportModel GetImportModel()
    {
        return new StkOutStockImportModel();
    }

    /// <summary>
    /// Fills the BillType column's dropdown from the bill types registered under EntityName,
    /// mapping each type's Number to the option value and its Name to the title. It blocks on the
    /// async lookup, and First throws if the base list has no BillType column.
    /// </summary>
    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var listColumns = base.GetCustomQueryListColumns(columnInfos);
        var billTypeColumn = listColumns.First(u => u.FieldName == nameof(StkOutStock.BillType));
        var options = ServiceProvider.GetService<StkBillTypeService>()!.GetBillType(EntityName).GetAwaiter().GetResult()!;
        billTypeColumn.Options = options.Select(u => new SelectOption { Value = u.Number, Title = u.Name }).ToList();
        return listColumns;
    }
    /// <summary>
    /// Default search fields. Names prefixed "Entries_" address entry-level columns, so a match on
    /// any entry selects its bill; Like fields do partial matching and Date takes a range.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
            new LiteSearchColumn{FieldName="BillNo",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="EsBillNo",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="DocumentStatus",Op=DataQueryOp.Equals,InputCtrl=InputCtrlType.Select},
            new LiteSearchColumn{FieldName="Status",Op=DataQueryOp.Equals,InputCtrl=InputCtrlType.Select},
            new LiteSearchColumn{FieldName="Date",Op=DataQueryOp.Between,InputCtrl=InputCtrlType.DateRange},
            new LiteSearchColumn{FieldName="BillType",Op=DataQueryOp.Equals,InputCtrl=InputCtrlType.Select},
            new LiteSearchColumn{FieldName="WarehouseNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="WarehouseName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="DepartmentNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="DepartmentName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="SupplierNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="SupplierName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="CustomerNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="CustomerName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_MaterialNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_MaterialName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_BatchNo",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_SrcWhAreaNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_SrcWhAreaName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_SrcWhLocNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_SrcWhLocName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_DestWhAreaNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_DestWhAreaName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_DestWhLocNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_DestWhLocName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_ContainerNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_OwnerNumber",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_OwnerName",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="Entries_SrcBillNo",Op=DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
            new LiteSearchColumn{FieldName="PushFlag",Op=DataQueryOp.Equals,InputCtrl=InputCtrlType.Select},
        ];
    }

    /// <summary>
    /// Default columns of the query list: header fields, then entry fields with the "Entries_"
    /// prefix, then audit and cancel fields.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
            nameof(StkOutStock.BillNo),
            nameof(StkOutStock.DocumentStatus),
            nameof(StkOutStock.Date),
            nameof(StkOutStock.BillType),
            nameof(StkOutStock.Status),
            "WarehouseNumber",
            "WarehouseName",
            "DepartmentNumber",
            "DepartmentName",
            "SupplierNumber",
            "SupplierName",
            "CustomerNumber",
            "CustomerName",
            nameof(StkOutStock.PushFlag),
            nameof(StkOutStock.EsBillNo),

            "Entries_Seq",
            "Entries_MaterialNumber",
            "Entries_MaterialName",
            "Entries_BatchNo",
            "Entries_ProduceDate",
            "Entries_ExpiryDate",
            "Entries_SrcWhAreaNumber",
            "Entries_SrcWhAreaName",
            "Entries_SrcWhLocNumber",
            "Entries_SrcWhLocName",
            "Entries_DestWhAreaNumber",
            "Entries_DestWhAreaName",
            "Entries_DestWhLocNumber",
            "Entries_DestWhLocName",
            "Entries_Qty",
            "Entries_UnitNumber",
            "Entries_UnitName",
            "Entries_ContainerNumber",
            "Entries_OwnerNumber",
            "Entries_OwnerName",
            "Entries_AuxPropValueNumber",
            "Entries_AuxPropValueName",
            "Entries_ReturnQty",
            "Entries_GrossWeight",
            "Entries_PackingVolume",
            "Entries_PackingQty",
            "Entries_Price",
            "Entries_TotalPrice",
            "Entries_SrcBillNo",
            "Entries_SrcBillEntrySeq",
            "Entries_EntryMemo",

            nameof(StkOutStock.CreateTime),
            nameof(StkOutStock.CreateUserName),
            nameof(StkOutStock.UpdateTime),
            nameof(StkOutStock.UpdateUserName),
            nameof(StkOutStock.IsCancel),
            nameof(StkOutStock.CancelTime),
            nameof(StkOutStock.CancelUserName),


            ];
    }

    /// <summary>
    /// Restricts rows by warehouse, by both the source and destination warehouse areas of entries,
    /// and by entry owner, before the base paging logic runs. The column names passed must exist in
    /// columnInfos for the filters to target them.
    /// </summary>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_SrcWhAreaId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_DestWhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    /// <summary>
    /// Base handling runs first, then the shared validation, which is the same for new and edited
    /// bills.
    /// </summary>
    protected override void OnBeforeAdd(StkOutStock entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkOutStock entity)
    {
        base.OnBeforeUpdate(entity);

        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Validates and normalizes a bill before it is stored. Any failed rule throws and stops the
    /// save, so checks run in the order shown and the first failure reported is the one the user
    /// sees. Entries are changed in place: new EntryIds, barcode lines, barcode back-references and
    /// CalcMemo.
    /// </summary>
    private void BeforeSaveHandle(StkOutStock entity)
    {
        if (entity.WarehouseId == 0) throw Oops.Bah(StkErrorCode.Stk1023);

        // BillType must be a number registered for this entity. An empty or unknown value throws
        // Stk1024 with the value.
        var exist = Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType);
        if (!exist) throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);

        // A bill with a null entry list skips all entry checks and the source-bill check.
        if (entity.Entries == null) return;

        // Resolves auxiliary property values from each entry's MaterialId and AuxPropValue, with
        // the final argument set to true, before any entry is checked.
        AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkOutStockEntry.MaterialId), nameof(StkOutStockEntry.AuxPropValueId), nameof(StkOutStockEntry.AuxPropValue), true);

        // Materials are loaded once for all distinct MaterialIds, so the loop does not query per
        // entry.
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        var materials = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where(u => materialIds.Contains(u.Id)).ToList();

        foreach (var entry in entity.Entries)
        {
            if (entry.MaterialId == 0)
                throw Oops.Bah(StkErrorCode.Stk1020);

            if (entry.UnitId == 0)
                throw Oops.Bah(StkErrorCode.Stk1021);

            if (entry.OwnerId == 0)
                throw Oops.Bah(StkErrorCode.Stk1022);

            // Zero or negative quantities are rejected. This also keeps the tray division and the
            // barcode total check working on positive values.
            if (entry.Qty <= 0)
                throw Oops.Bah(StkErrorCode.Stk1026);

            // Destination area and location are required. The source location is optional:
            // UpdateInventory moves stock out of a source location only when SrcWhLocId is set.
            if (entry.DestWhAreaId == 0)
                throw Oops.Bah(StkErrorCode.Stk1017);

            if (entry.DestWhLocId == 0)
                throw Oops.Bah(StkErrorCode.Stk1018);

            // A zero MaterialId was rejected above. A non-zero id with no material row makes First
            // throw.
            var material = materials.First(u => u.Id == entry.MaterialId);

            // Batch numbers must match the material's batch setting. Batch-managed materials need
            // one, and other materials must have an empty BatchNo.
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);

            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            // Materials with IsKfPeriod set need a produce date here and an expiry date in the
            // next block.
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
            // A new id is assigned only when EntryId is 0, so edited entries keep their ids. This
            // must happen before the barcode block, which copies EntryId onto each barcode line.
            if (entry.EntryId == 0)
            {
                entry.EntryId = YitIdHelper.NextId();
            }
            // For these two bill type numbers, barcode lines sent by the client are discarded.
            // They are rebuilt from the barcode lines of transfer entries that have the same
            // SrcBillEntryId and SrcTaskEntryId as this entry.
            if (entity.BillType == "SCLLD" || entity.BillType == "SCBLD")
            {
                entry.BarcodeEntries = new List<StkOutStockBarcodeEntry>();
                var taskEntries = Rep.Change<StkTransferEntry>().AsQueryable().IncludeNavCol().Where(t => t.SrcBillEntryId == entry.SrcBillEntryId && t.SrcTaskEntryId == entry.SrcTaskEntryId).ToList();
                foreach (var task in taskEntries)
                {
                    foreach(var taskDetail in task.BarcodeEntries)
                    {
                        entry.BarcodeEntries.Add(new StkOutStockBarcodeEntry()
                        {
                            BarcodeId = taskDetail.BarcodeId,
                            MaterialId = taskDetail.MaterialId,
                            BatchNo = taskDetail.BatchNo,
                            Qty = taskDetail.Qty,
                        });
                    }

                }
            }

            #region 条码处理

            if (entry.BarcodeEntries?.Count > 0)
            {
                // The same BarcodeId may appear only once within an entry. All repeated ids are
                // listed in a single Stk1007 error.
                var duplicates = entry.BarcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                if (duplicates.Count > 0)
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", duplicates));
                // Barcode quantities must add up exactly to the entry quantity. For example, Qty
                // 10 with barcodes of 4 and 6 passes, while 4 and 5 throws Stk1013 with the
                // entry's Seq.
                var totalQty = entry.BarcodeEntries.Sum(u => u.Qty);
                if (entry.Qty != totalQty)
                    throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                foreach (var item in entry.BarcodeEntries)
                {
                    // Each barcode line is stamped with its entry's EntryId and Seq, which were
                    // settled earlier in this loop.
                    item.RelEntryId = entry.EntryId;
                    item.RelEntrySeq = entry.Seq;
                }
            }

            #endregion
            #region 托盘计算备注

            // Writes a pallet breakdown to CalcMemo when the material's TrayRule parses as a
            // positive decimal. An empty, unparsable or non-positive rule leaves CalcMemo
            // unchanged.
            if (!string.IsNullOrEmpty(material.TrayRule) && decimal.TryParse(material.TrayRule, out var rule))
            {
                var unit = entry.Unit?.Name ?? "";
                var totalQty = entry.Qty;
                if (rule > 0)
                {
                    // With rule 24 and Qty 50: q is 2 and r is 2, giving "24{unit}*2托+2{unit}".
                    // With Qty 48, r is 0 and the memo ends after "*2托".
                    var q = Math.Floor(totalQty / rule);
                    var r = totalQty % rule;
                    // A quantity below one full pallet still counts as one pallet with no
                    // remainder. With rule 24 and Qty 10, the memo is "24{unit}*1托".
                    if (q == 0 && r > 0) { q = 1; r = 0; }
                    entry.CalcMemo =$"{rule:0.####}{unit}*{q:0.####}托";
                    if (r > 0) entry.CalcMemo += $"+{r:0.####}{unit}";
                }
            }
            #endregion
        }
        // Runs after the loop so that every entry has passed its own checks before source lines
        // are queried.
        CheckSrcBill(entity);
    }

    /// <summary>
    /// Checks entries that reference source bills against the current state of those bills. Only
    /// the StkOutNotice key is validated; entries with other source keys are grouped but not
    /// checked. This runs at save and again before audit, because remaining quantities can change
    /// in between.
    /// </summary>
    private void CheckSrcBill(StkOutStock entity)
    {
        var srcBillKeys = GetSrcBillKeys(entity);
        if (srcBillKeys.Count == 0) return;
        foreach (var srcBillKey in srcBillKeys)
        {
            // Every entry carrying this key must also carry SrcBillEntryId; a null value throws at
            // .Value.
            var srcBillEntryIds = entity.Entries.Where(u => u.SrcBillKey == srcBillKey).Select(u => u.SrcBillEntryId!.Value).ToList();
            if (srcBillKey == nameof(StkOutNotice))
            {
                // Loads each referenced notice line with its bill number, its material number and
                // its remaining out quantity. The header and entry join on Id, and lines are
                // filtered by EntryId.
                var srcBillEntries = Rep.Change<StkOutNotice>().AsQueryable()
                    .LeftJoin<StkOutNoticeEntry>((t1, t2) => t1.Id == t2.Id)
                        .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                    .Where((t1, t2) => srcBillEntryIds.Contains(t2.EntryId))
                    .Select((t1, t2, t3) => new
                    {
                        BillNo = t1.BillNo,
                        EntryId = t2.EntryId,
                        EntryStatus = t2.EntryStatus,
                        MaterialNumber = t3.Number,
                        RemainOutQty = t2.RemainOutQty
                    })
                    .ToList();

                foreach (var srcBillEntry in srcBillEntries)
                {
                    // Lines with status Finished or ShutOff cannot be drawn from again.
                    if (srcBillEntry.EntryStatus == StkOutNoticeEntryStatus.Finished || srcBillEntry.EntryStatus == StkOutNoticeEntryStatus.ShutOff)
                        throw Oops.Bah(L.Text["{0} 物料：{1} 行已完成或手动关闭", srcBillEntry.BillNo, srcBillEntry.MaterialNumber]);
                    // Sums every entry of this bill that points at the same notice line. For
                    // example, two entries of 3 and 4 against a RemainOutQty of 6 total 7 and
                    // throw.
                    var qty = entity.Entries.Where(u => u.SrcBillEntryId == srcBillEntry.EntryId).Sum(u => u.Qty);
                    if (qty > srcBillEntry.RemainOutQty)
                        throw Oops.Bah(L.Text["{0} 物料：{1} 数量({2})超出剩余出库数量({3})", srcBillEntry.BillNo, srcBillEntry.MaterialNumber, qty, srcBillEntry.RemainOutQty]);
                }
                // Any referenced notice-line id that the query did not return is reported in one
                // error.
                var invalidIds = srcBillEntryIds.Except(srcBillEntries.Select(u => u.EntryId)).ToList();
                if (invalidIds.Count > 0) throw Oops.Bah(L.Text["源单明细Id不存在：{0}", string.Join(", ", invalidIds)]);
            }
        }
    }

    /// <summary>
    /// The three key and id helpers are passed as delegates to SrcBillRefreshStatus, which uses
    /// them to find the bills and tasks this bill references.
    /// </summary>
    private List<string> GetSrcBillKeys(StkOutStock entity)
    {
        return entity.Entries.Where(u => !string.IsNullOrWhiteSpace(u.SrcBillKey)).Select(u => u.SrcBillKey!).Distinct().ToList();
    }

    private List<long> GetSrcBillIds(StkOutStock entity, string srcBillKey)
    {
        return entity.Entries.Where(u => u.SrcBillKey == srcBillKey && u.SrcBillId.HasValue).Select(u => u.SrcBillId!.Value).Distinct().ToList();
    }

    private List<long> GetSrcTaskIds(StkOutStock entity)
    {
        return entity.Entries.Where(u => u.SrcTaskId.HasValue).Select(u => u.SrcTaskId!.Value).Distinct().ToList();
    }
    /// <summary>
    /// Order matters. Source lines are re-checked before any inventory change; task lock and pre-in
    /// reductions run before the stock move and destination lock. All of these changes are logged
    /// under the "审核" label that unaudit rolls back.
    /// </summary>
    protected override void OnBeforeAudit(StkOutStock entity)
    {
        base.OnBeforeAudit(entity);

        CheckSrcBill(entity);

        TaskInvQtyHandle(entity);
        UpdateInventory(entity);
    }

    /// <summary>
    /// Post-audit work: batch trace, then a refresh of the referenced source bills and tasks, then
    /// a handover flag on each referenced task, then an optional automatic ship.
    /// </summary>
    protected override void OnAfterAudit(StkOutStock entity)
    {
        base.OnAfterAudit(entity);

        UpdateBatchTrace(entity);

        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
        // Finds the extension tuple for this bill type. FirstOrDefault returns a tuple with both
        // parts null when nothing matches, and that case throws Stk1024.
        var billTypeExt = ServiceProvider.GetService<StkBillTypeExtService>()!.GetExtList<StkBillTypeExtStkOutStock>(EntityName).GetAwaiter().GetResult().FirstOrDefault(u => u.Item1.Number == entity.BillType);
        if (billTypeExt.Item2 == null && billTypeExt.Item1 == null) throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);

        // Every task referenced by an entry is flagged IsHandover in one update. Entries without
        // SrcTaskId are skipped.
        var stkTaskIds = entity.Entries.Where(u => u.SrcTaskId.HasValue).Select(u => u.SrcTaskId).Distinct().ToList();

        if (stkTaskIds.Count > 0)
        {
            Rep.Context.Updateable<StkTask>()
                .SetColumns(u => new StkTask { IsHandover = true })
                .Where(u => stkTaskIds.Contains(u.Id))
                .ExecuteCommand();
        }
        // When the bill type has AutoShip set, the bill ships straight after audit. A failed ship
        // result is rethrown with its message, so the audit fails as well.
        if (billTypeExt.Item2.AutoShip)
        {
            var shipResult = Ship(new IdsInput { Ids = [entity.Id] }).GetAwaiter().GetResult();
            if (!shipResult.First().IsSuccess) throw Oops.Bah(shipResult.First().Message);
        }
    }

    /// <summary>
    /// Unaudit is allowed only while the bill is PendingShip, so a shipped bill must be
    /// cancelShipped first. It is also refused once any entry has a returned quantity.
    /// </summary>
    protected override void OnBeforeUnAudit(StkOutStock entity)
    {
        base.OnBeforeUnAudit(entity);
        if (entity.Status != StkOutStockStatus.PendingShip)
            throw Oops.Bah(StkErrorCode.StkOutStock1002, entity.BillNo);

        if (entity.Entries.Any(u => u.ReturnQty > 0))
            throw Oops.Bah(StkErrorCode.StkOutStock1008, entity.BillNo);


        // Reverses every inventory change this bill logged under "审核". That covers both the task
        // lock and pre-in reductions and the stock move and destination lock made before audit.
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    protected override void OnAfterUnAudit(StkOutStock entity)
    {
        // After unaudit, batch trace rows for this bill are rolled back and the source bills and
        // tasks are refreshed again to drop this bill's effect.
        base.OnAfterUnAudit(entity);
        BatchFileService.RollBatchTrace(EntityName, entity.Id);
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// 计算任务执行数量
    /// </summary>
    /// <param name="entity"></param>
    private void TaskInvQtyHandle(StkOutStock entity)
    {
        // Loads every task entry referenced by SrcTaskEntryId in one query.
        var taskEntryList = Rep.Context.Queryable<StkTaskEntry>().Where(u => entity.Entries.Where(p => p.SrcTaskEntryId != null).Select(p => p.SrcTaskEntryId).Contains(u.EntryId)).ToList();
        var invChangeChanges = new List<StkInvChange>();
        foreach (var entry in entity.Entries.Where(u => u.SrcTaskEntryId.HasValue))
        {
            // First throws if a referenced task entry no longer exists.
            var taskEntry = taskEntryList.First(u => u.EntryId == entry.SrcTaskEntryId);
            // Releases no more than the task still has to execute. With Qty 8 and RemainExecQty 5,
            // 5 is released; with RemainExecQty 0, the entry is skipped.
            var qty = Math.Min(entry.Qty, taskEntry.RemainExecQty);
            if (qty == 0) continue;
            taskEntry.RemainExecQty -= qty;
            // A task that locked stock at its source location has that lock reduced by qty, and a
            // task with pre-in at its destination has that pre-in reduced by the same qty.
            if (taskEntry.RelLockInvId.HasValue)
            {
                invChangeChanges.Add(new StkInvChange
                {
                    InvLockLogType = StkInvLockLogType.StkOutStockAudit,
                    MaterialId = taskEntry.MaterialId,
                    BatchNo = taskEntry.BatchNo,
                    ProduceDate = taskEntry.ProduceDate,
                    ExpiryDate = taskEntry.ExpiryDate,
                    WhLocId = taskEntry.SrcWhLocId!.Value,
                    ContainerId = taskEntry.SrcContainerId,
                    LockQty = -qty,
                    UnitId = taskEntry.UnitId,
                    OwnerId = taskEntry.OwnerId,
                    AuxPropValueId = taskEntry.AuxPropValueId,
                    RelBillKey = EntityName,
                    RelBillNo = entity.BillNo,
                    RelBillType = entity.BillType,
                    RelSeq = entry.Seq,
                    RelBillId = entity.Id,
                    RelBillEntryId = entry.EntryId,
                    RelSourceBillNo = null
                });
            }
            //库存预入
            if (taskEntry.RelPreInInvId.HasValue)
            {
                invChangeChanges.Add(new StkInvChange
                {
                    InvPreInLogType = StkInvPreInLogType.StkOutStockAudit,
                    MaterialId = taskEntry.MaterialId,
                    BatchNo = taskEntry.BatchNo,
                    ProduceDate = taskEntry.ProduceDate,
                    ExpiryDate = taskEntry.ExpiryDate,
                    WhLocId = taskEntry.DestWhLocId!.Value,
                    ContainerId = taskEntry.DestContainerId,
                    PreInQty = -qty,
                    UnitId = taskEntry.UnitId,
                    OwnerId = taskEntry.OwnerId,
                    AuxPropValueId = taskEntry.AuxPropValueId,
                    RelBillKey = EntityName,
                    RelBillNo = entity.BillNo,
                    RelBillType = entity.BillType,
                    RelSeq = entry.Seq,
                    RelBillId = entity.Id,
                    RelBillEntryId = entry.EntryId,
                    RelSourceBillNo = null
                });
            }
        }
        // All lock and pre-in reductions are applied in a single call under the audit label.
        InventoryService.UpdateInventory(invChangeChanges, "审核", true);
    }


    [HttpPost("ship")]
    public Task<List<ExecResult>> Ship(IdsInput input)
    {
        // Each id is handled on its own through ExecActions. A thrown error becomes that id's
        // failed result, whose IsSuccess and Message OnAfterAudit reads, instead of stopping the
        // other ids.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (entity == null) throw Oops.Bah(BaseErrorCode.Base1000, id);
            if (entity.IsCancel) throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);
            // Shipping requires an audited, uncancelled bill in PendingShip status.
            if (entity.DocumentStatus != DocumentStatus.Audit || entity.Status != StkOutStockStatus.PendingShip)
                throw Oops.Bah(StkErrorCode.StkOutStock1001, entity.BillNo);
            // Opens a transaction only when none is active, so a ship called from inside the audit
            // joins the caller's transaction. Commit runs only after the inventory, status,
            // barcode and source-bill steps have all succeeded.
            using var db = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // Runs before the status change so that a failed inventory update leaves the bill in
            // PendingShip.
            ShipUpdateInventory(entity);
            entity.Status = StkOutStockStatus.Shipped;
            Rep.Update(entity);
            UpdateBarcodeInfo(entity);

            SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
            db.Commit();
            return L.Text["单据: {0} 发运成功", entity.BillNo];
        }));
    }

    [HttpPost("cancelShip")]
    public Task<List<ExecResult>> CancelShip(IdsInput input)
    {
        // Mirrors Ship. It requires an audited, shipped bill that has not been pushed, and
        // reverses the ship steps inside one unit of work.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (entity == null) throw Oops.Bah(BaseErrorCode.Base1000, id);
            if (entity.IsCancel) throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);
            if (entity.PushFlag == PushFlag.HasPushed) throw Oops.Bah(StkErrorCode.StkOutStock1004, entity.BillNo);
            if (entity.DocumentStatus != DocumentStatus.Audit || entity.Status != StkOutStockStatus.Shipped) throw Oops.Bah(StkErrorCode.StkOutStock1003, entity.BillNo);
            using var db = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // Reverses the inventory changes logged under the "发运" label by ShipUpdateInventory,
            // which restores the destination stock and its lock.
            InventoryService.RollbackInventory(EntityName, entity.Id, "发运");
            entity.Status = StkOutStockStatus.PendingShip;
            Rep.Update(entity);
            // Barcode changes are rolled back only when some entry has barcode lines, since Ship
            // records barcode changes only for existing lines.
            if (entity.Entries.Any(u => u.BarcodeEntries?.Count > 0))
            {
                BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
            }
            SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
            db.Commit();
            return L.Text["单据: {0} 取消发运成功", entity.BillNo];
        }));
    }

    /// <summary>
    /// Builds one barcode change per barcode line, marking it Sended at the entry's locations and
    /// owner. OpQty uses Replace with the total for that barcode across all entries of the bill.
    /// For example, a barcode listed with 3 in one entry and 4 in another gets OpQty 7 on both
    /// changes.
    /// </summary>
    private void UpdateBarcodeInfo(StkOutStock entity)
    {
        var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries).ToList();
        //生成条码状态
        var changes = entity.Entries.SelectMany(entry => entry.BarcodeEntries.Select(barcodeEntry => new BdBarcodeChange
        {
            OpTranId = null,
            BarcodeId = barcodeEntry.BarcodeId,
            OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId).Sum(v => v.Qty),
            OpQtyType = OpQtyType.Replace,
            CurStatus = BdBarcodeStatus.Sended,
            BatchNo = barcodeEntry.BatchNo,
            ProduceDate = barcodeEntry.Barcode.ProduceDate,
            ExpiryDate = barcodeEntry.Barcode.ExpiryDate,
            RelBillKey = EntityName,
            RelBillId = entity.Id,
            RelBillEntryId = entry.EntryId,
            RelBillNo = entity.BillNo,
            RelBillType = entity.BillType,
            RelBillEntrySeq = entry.Seq,
            SrcWhAreaId = entry.SrcWhAreaId,
            SrcWhLocId = entry.SrcWhLocId,
            DestWhAreaId = entry.DestWhAreaId,
            DestWhLocId = entry.DestWhLocId,
            SrcOwnerId = null,
            DestOwnerId = entry.OwnerId,
        })).ToList();
        BarcodeService.UpdateBarcodeInfo(changes);
    }
    
    /// <summary>
    /// Writes one batch trace row per entry, carrying the bill's supplier and customer. The batch
    /// status comes from the entry's batch file and defaults to Use when there is none.
    /// </summary>
    private void UpdateBatchTrace(StkOutStock entity)
    {
        var batchList = entity.Entries.Select(entry => new BatchTraceInfo
        {
            BatchNo = entry.BatchNo,
            MaterialId = entry.MaterialId,
            ProduceDate = entry.ProduceDate,
            ExpiryDate = entry.ExpiryDate,
            BatchStatus = entry.BatchFile?.BatchStatus ?? BdBatchStatus.Use,
            Qty = entry.Qty,
            UnitId = entry.UnitId,
            SupplierId = entity.SupplierId,
            CustomerId = entity.CustomerId,
            BillKey = EntityName,
            BillNo = entity.BillNo,
            BillDate = entity.Date,
            BillType = entity.BillType,
            BillEntrySeq = entry.Seq,
            BillId = entity.Id,
            BillEntryId = entry.EntryId,
            OrderBillNo = null
        }).ToList();
        BatchFileService.BatchTrace(batchList);
    }
    /// <summary>
    /// Creates the audit inventory changes for each entry. With a source location, Qty leaves that
    /// location as WarehouseOut and the same Qty arrives at the destination, locked there. Without
    /// a source location, only a lock of Qty is placed at the destination. For example, Qty 10 from
    /// location A to B gives A −10, B +10 and lock +10 at B.
    /// </summary>
    private void UpdateInventory(StkOutStock entity)
    {
        var taskEntryList = Rep.Context.Queryable<StkTaskEntry>()
            .Where(u => entity.Entries
            .Where(p => p.SrcTaskEntryId != null)
            .Select(p => p.SrcTaskEntryId)
            .Contains(u.EntryId)).ToList();
        var invChangeChanges = entity.Entries.SelectMany(u =>
        {
            // The task entry is optional here. Entries without a task reference get null and
            // contribute 0 to qty.
            var taskEntry = taskEntryList.FirstOrDefault(p => p.EntryId == u.SrcTaskEntryId);
            var qty = Math.Min(u.Qty, taskEntry?.RemainExecQty ?? 0);
            if (taskEntry != null) taskEntry.RemainExecQty -= qty;
            var invChanges = new List<StkInvChange>();
            if(u.SrcWhLocId != null)
            {
                invChanges.Add(new StkInvChange
                {
                    InvLogType = StkInvLogType.WarehouseOut,
                    MaterialId = u.MaterialId,
                    BatchNo = u.BatchNo,
                    ProduceDate = u.ProduceDate,
                    ExpiryDate = u.ExpiryDate,
                    WhLocId = u.SrcWhLocId.Value,
                    SourceWhLocId = null,
                    ContainerId = u.ContainerId,
                    Qty = -u.Qty,
                    UnitId = u.UnitId,
                    OwnerId = u.OwnerId,
                    AuxPropValueId = u.AuxPropValueId,
                    RelBillKey = EntityName,
                    RelBillNo = entity.BillNo,
                    RelBillType = entity.BillType,
                    RelSeq = u.Seq,
                    RelBillId = entity.Id,
                    RelBillEntryId = u.EntryId,
                    RelSourceBillNo = null
                });
            }         
            // Every entry gets this destination record. Its Qty is 0 when there is no source
            // location, so only the lock changes.
            invChanges.Add(new StkInvChange
            {
                InvLogType = StkInvLogType.PreInOut,
                InvLockLogType = StkInvLockLogType.StkOutStockAuditLock,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = u.SrcWhLocId != null ? u.Qty : 0,
                UnitId = u.UnitId,
                WhLocId = u.DestWhLocId,
                SourceWhLocId = u.SrcWhLocId,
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
                LockQty = u.Qty
            });
            return invChanges;
        }).ToList();

        // Applied in one call under the "审核" label, which unaudit rolls back together with the
        // task changes.
        InventoryService.UpdateInventory(invChangeChanges, "审核", true);
    }
    /// <summary>
    /// Removes each entry's quantity from its destination location and drops the lock that audit
    /// placed there. Using the earlier example, shipping 10 from B gives stock −10 and lock −10 at
    /// B. The change is logged under "发运", which cancelShip rolls back.
    /// </summary>
    private void ShipUpdateInventory(StkOutStock entity)
    {
        var invChanges = entity.Entries.SelectMany(u =>
        {
            return new List<StkInvChange>()
            {
                new()
                {
                    InvLogType = StkInvLogType.FinishedShip,
                    InvLockLogType = StkInvLockLogType.StkOutStockShip,
                    MaterialId = u.MaterialId,
                    BatchNo = u.BatchNo,
                    ProduceDate = u.ProduceDate,
                    ExpiryDate = u.ExpiryDate,
                    Qty = -u.Qty,
                    UnitId = u.UnitId,
                    WhLocId = u.DestWhLocId,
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
                    LockQty = -u.Qty
                }
            };
        }).ToList();

        InventoryService.UpdateInventory(invChanges, "发运", true);
    }

    /// <summary>
    /// Drafts a return in-notice from a shipped bill and returns it for the caller to save; this
    /// method does not store it. The bill type must allow returns, and the new notice takes its
    /// bill type from the first next-entry configured for StkInNotice, or null if none is
    /// configured.
    /// </summary>
    [HttpPost("pushInNotice")]
    public StkInNotice PushInNotice(IdInput input)
    {
        var entity = Rep.AsQueryable().IncludeNavCol().First(u => u.Id == input.Id);
        if (entity == null) throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        var billTypeExt = ServiceProvider.GetService<StkBillTypeExtService>()!.GetExtList<StkBillTypeExtStkOutStock>(EntityName).GetAwaiter().GetResult().FirstOrDefault(u => u.Item1.Number == entity.BillType);
        if (billTypeExt.Item2 == null && billTypeExt.Item1 == null) throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        // Item2 must exist when Item1 does, since AllowReturn is read through a null-forgiving
        // access.
        if (!billTypeExt.Item2!.AllowReturn) throw Oops.Bah(StkErrorCode.StkOutStock1006, entity.BillType);

        if (entity.Status != StkOutStockStatus.Shipped)
            throw Oops.Bah(StkErrorCode.StkOutStock1007, entity.BillNo);
        var nextBillTypeNumber = billTypeExt.Item1?.NextEntries?.FirstOrDefault(u => u.NextEntityName == nameof(StkInNotice))?.NextBillTypeNumber;
        var inNotice = new StkInNotice
        {
            DocumentStatus = DocumentStatus.Create,
            Memo = null,
            EsBillNo = entity.EsBillNo,
            EsId = entity.EsId,
            Date = DateTime.Now.Date,
            BillType = nextBillTypeNumber,
            Status = StkInNoticeStatus.PendingReceive,
            WarehouseId = entity.WarehouseId,
            Warehouse = entity.Warehouse,
            DepartmentId = entity.DepartmentId,
            Department = entity.Department,
            SupplierId = entity.SupplierId,
            Supplier = entity.Supplier,
            CustomerId = entity.CustomerId,
            Customer = entity.Customer,
            PushFlag = PushFlag.Wait,
            Entries = new List<StkInNoticeEntry>()
        };
        // Only entries with quantity left to return become notice lines. With Qty 10 and ReturnQty
        // 4, the line gets Qty 6 and RemainReceiveQty and RemainInQty of 6, and Seq counts up from
        // 1 over the lines that are kept.
        foreach (var srcBillEntry in entity.Entries.Where(u => (u.Qty - u.ReturnQty) > 0))
        {
            var returnQty = srcBillEntry.Qty - srcBillEntry.ReturnQty;
            inNotice.Entries.Add(new StkInNoticeEntry
            {
                Seq = inNotice.Entries.Count + 1,
                EsEntryId = srcBillEntry.EsEntryId,
                EntryStatus = StkInNoticeEntryStatus.PendingReceive,
                MaterialId = srcBillEntry.MaterialId,
                Material = srcBillEntry.Material,
                BatchNo = srcBillEntry.BatchNo,
                BatchFile = srcBillEntry.BatchFile,
                ProduceDate = srcBillEntry.ProduceDate,
                ExpiryDate = srcBillEntry.ExpiryDate,
                WhAreaId = srcBillEntry.DestWhAreaId,
                WhArea = srcBillEntry.DestWhArea,
                Qty = returnQty,
                ReceiveQty = 0,
                RemainReceiveQty = returnQty,
                InQty = 0,
                RemainInQty = returnQty,
                ReturnQty = 0,
                UnitId = srcBillEntry.UnitId,
                Unit = srcBillEntry.Unit,
                OwnerId = srcBillEntry.OwnerId,
                Owner = srcBillEntry.Owner,
                AuxPropValueId = srcBillEntry.AuxPropValueId,
                AuxPropValue = srcBillEntry.AuxPropValue,
                GrossWeight = srcBillEntry.GrossWeight,
                PackingVolume = srcBillEntry.PackingVolume,
                PackingQty = srcBillEntry.PackingQty,
                Price = srcBillEntry.Price,
                TotalPrice = srcBillEntry.TotalPrice,
                SrcBillKey = EntityName,
                SrcBillNo = entity.BillNo,
                SrcBillEntrySeq = srcBillEntry.Seq,
                SrcBillId = entity.Id,
                SrcBillEntryId = srcBillEntry.EntryId,
                EntryMemo = null,
                MadeQty = 0
            });
        }
        // When every entry is already fully returned, StkOutStock1005 is thrown instead of
        // returning an empty notice.
        if (inNotice.Entries.Count == 0)
        {
            throw Oops.Bah(StkErrorCode.StkOutStock1005, entity.BillNo);
        }

        return inNotice;
    }
    #region 状态刷新
    /// <summary>
    /// 调整已入量
    /// </summary>
    /// <param name="billNos"></param>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        // Bill numbers that match no bill are ignored; the refresh runs for the ids that were
        // found.
        var ids = Rep.Context.Queryable<StkOutStock>().Where(u => billNos.Contains(u.BillNo)).Select(u => u.Id).ToList();
        RefreshStatus(ids);
    }

    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        var srcBillKey = EntityName;
        var bills = Rep.Context.Queryable<StkOutStock>().Includes(u => u.Entries).Where(u => ids.Contains(u.Id)).ToList();
        foreach (var entity in bills)
        {
            var serviceBillEntries = Rep.Context.Queryable<StkInNoticeEntry>().LeftJoin<StkInNotice>((te, t) => te.Id == t.Id).Where((te, t) => t.DocumentStatus == DocumentStatus.Audit && te.SrcBillKey == srcBillKey && te.SrcBillId == entity.Id).ToList();
            foreach (var entry in entity.Entries)
            {
                var returnQty = serviceBillEntries.Where(u => u.SrcBillEntryId == entry.EntryId).Sum(u => u.Qty);
                entry.ReturnQty = returnQty;
            }

            // Entries and header are written back after every entry of the bill has been
            // recalculated.
            Rep.Context.Updateable(entity.Entries).ExecuteCommand();
            Rep.Context.Updateable(entity).ExecuteCommand();
        }
        var billIds = bills.SelectMany(u => u.Entries.Where(p => p.SrcBillKey == nameof(StkOutNotice) && p.SrcBillId != null).Select(p => p.SrcBillId!.Value)).Distinct().ToList();
        if (billIds.Count > 0)
        {
            App.GetService<StkOutNoticeService>(ServiceProvider).RefreshStatus(billIds);
        }
    }
    #endregion

    [HttpPost("push")]
    public Task<List<ExecResult>> Push(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            // Pushing requires a bill that has not been pushed yet, a bill type extension that
            // names a push setting, and an existing setting with that number.
            var entity = Rep.GetFirst(u => u.Id == id);
            if (entity == null) throw Oops.Bah(BaseErrorCode.Base1000, id);
            if (entity.PushFlag == PushFlag.HasPushed) throw Oops.Bah(StkErrorCode.Stk1029, entity.BillNo);
            var billTypeExtService = ServiceProvider.GetService<StkBillTypeExtService>()!;
            var billTypeExt = billTypeExtService.GetExtList<StkBillTypeExtStkOutStock>(EntityName).GetAwaiter().GetResult().FirstOrDefault(u => u.Item1.Number == entity.BillType);
            if (billTypeExt.Item2 == null && billTypeExt.Item1 == null) throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
            if (string.IsNullOrEmpty(billTypeExt.Item2!.PushSettingNumberToUse)) throw Oops.Bah(StkErrorCode.Stk1030, entity.BillType);
            var setting = ServiceProvider.GetService<SqlSugarRepository<EsSyncPushSetting>>()!.GetFirst(u => u.Number == billTypeExt.Item2.PushSettingNumberToUse);
            if (setting == null) throw Oops.Bah(StkErrorCode.Stk1031, billTypeExt.Item2.PushSettingNumberToUse);
            var esType = setting?.EsType;
            var settingNumber = setting?.Number;
            var syncService = ServiceProvider.GetService<ExternalSyncService>()!;
            // Sends this bill number with the setting's number and external system type, then
            // reads the first result. Any status other than Success turns its message into an
            // error for this id.
            var result = syncService.Push(new Application.ExternalSystem.Dto.EsSyncPushInput2 { BillNo = entity.BillNo, SettingNumber = settingNumber, EsType = esType }).GetAwaiter().GetResult().First();
            if (result.Status != ExternalSystem.Dto.EsSyncHandleStatus.Success) throw Oops.Bah(result.Message);
            return result.Message;
        }));
    }

    [HttpPost("resetPush")]
    public Task<List<ExecResult>> ResetPush(IdsInput input)
    {
        // Sets the flag back to Wait without checking the bill's status, which makes Push and
        // CancelShip available again.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = Rep.GetFirst(u => u.Id == id);
            if (entity == null) throw Oops.Bah(BaseErrorCode.Base1000, id);
            entity.PushFlag = PushFlag.Wait;
            Rep.Update(entity);
            return L.Text["单据编号：{0} 重置推送成功", entity.BillNo];
        }));
    }



    [HttpGet("copyForEdit")]
    public async Task<StkOutStock> CopyForEdit([FromQuery] IdInput input)
    {
        // Returns an unsaved copy of a bill for editing. Clearing Id and EntryId makes a later
        // save treat header and entries as new, and BeforeSaveHandle then assigns fresh EntryIds.
        var entity = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
        entity.Id = 0;
        entity.BillNo = null;//让系统生成单据编号
        entity.DocumentStatus = DocumentStatus.Create;
        entity.ApproveTime = null;
        entity.ApproveUserId = null;
        entity.ApproveUserName = null;
        entity.IsCancel = false;
        entity.CancelTime = null;
        entity.CancelUserId = null;
        entity.CancelUserName = null;
        entity.CreateTime = DateTime.Now;
        entity.CreateUserId = null;
        entity.CreateUserName = null;
        entity.UpdateTime = null;
        entity.UpdateUserId = null;
        entity.UpdateUserName = null;
        entity.PushFlag = PushFlag.Wait;
        entity.Status = StkOutStockStatus.PendingShip;
        // Entries lose their source-bill and task links, returned quantities and barcode lines, so
        // the copy neither counts against source notices nor reuses barcodes.
        foreach (var entry in entity.Entries)
        {
            entry.Id = 0;
            entry.EntryId = 0;
            entry.SrcBillKey = null;
            entry.SrcBillNo = null;
            entry.SrcBillEntrySeq = null;
            entry.SrcBillId = null;
            entry.SrcBillEntryId = null;
            entry.SrcTaskId = null;
            entry.SrcTaskEntryId = null;
            entry.ReturnQty = 0;
            entry.BarcodeEntries = new List<StkOutStockBarcodeEntry>();
        }

        return entity;
    }

    [HttpPost("modifyRemarks")]
    public async Task ModifyRemarks(StkOutStock input)
    {
        // Changes only remarks. The stored bill is reloaded, its Memo and each entry's EntryMemo
        // are taken from the input, and the loaded rows are written back.
        var data = await Rep.Change<StkOutStock>().AsQueryable().IncludeNavCol().Where(t => t.Id == input.Id).FirstAsync();
        data.Memo = input.Memo;
        var entries = data.Entries;
        foreach (var entry in entries)
        {
            // Entries are matched on EntryId. A stored entry missing from the input has its
            // EntryMemo cleared to null.
            var inputEntry = input.Entries.Find(t => t.EntryId == entry.EntryId);
            entry.EntryMemo = inputEntry?.EntryMemo;
        }
        //根据id更新
        await Rep.Change<StkOutStock>().AsUpdateable(data).ExecuteCommandAsync();
        await Rep.Change<StkOutStockEntry>().AsUpdateable(entries).ExecuteCommandAsync();
    }
}
