/*
 * Handles owner-transfer stock bills, in which a quantity of material stays at one warehouse
 * location while it moves from a source owner to a destination owner. The query hooks set up the
 * list page: bill-type options, default search fields, default display fields, and row filters by
 * warehouse, area and both owners. Adding and updating run the same validation. It checks the
 * header, fills auxiliary property values, checks each entry against its material's batch and
 * shelf-life settings, and links barcode entries to their entry. Auditing posts paired inventory
 * changes and then barcode changes. Unauditing refuses pushed bills and rolls both back, while
 * CopyForEdit returns an unsaved draft copy of a bill.
 */
using Yitter.IdGenerator;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Extension;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application;

/// <summary>
/// 货主转换服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkOwnerTransfer", Order = 100)]
public class StkOwnerTransferService : StkBaseBillService<Core.Entity.StkOwnerTransfer>, IDynamicApiController, ITransient
{
    /// <summary>
    /// 实体新定义名字
    /// </summary>
    protected string EntityName
    {
        // This key is passed to the bill-type lookups and to the inventory and barcode update and
        // rollback calls, so changing it stops the bill from matching the records it wrote
        // earlier.
        get => "StkOwnerTransfer";
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="rep"></param>
    public StkOwnerTransferService(IServiceProvider serviceProvider, SqlSugarRepository<Core.Entity.StkOwnerTransfer> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 导入模型
    /// </summary>
    /// <returns></returns>
    protected override IImportModel GetImportModel()
    {
        return new StkOwnerTransferImportModel();
    }

    /// <summary>
    /// 自定义分页前填充显示列
    /// </summary>
    /// <param name="columnInfos"></param>
    /// <returns></returns>
    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var columnDefs = base.GetCustomQueryListColumns(columnInfos);
        // First throws InvalidOperationException if the base column list has no column named
        // BillType.
        var billTypeColumn = columnDefs.First(u => u.FieldName == "BillType");
        // The override is synchronous, so GetAwaiter().GetResult() blocks the thread until the
        // bill types for this entity have loaded.
        var billTypes = ServiceProvider.GetService<StkBillTypeService>().GetBillType(EntityName)
            .GetAwaiter().GetResult();
        // Each option's value is the bill type Number, the same value BeforeSaveHandle checks
        // entity.BillType against, so a filter selection matches stored bills.
        billTypeColumn.Options = billTypes.Select(u => new SelectOption()
        {
            Value = u.Number,
            Title = u.Name
        }).ToList();
        return columnDefs;
    }

    /// <summary>
    /// 自定义默认查询字段
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Text fields use Like with a plain input, while status, bill type and push flag use
        // Equals with a select control, and Date uses Between with a date range picker.
        return new List<LiteSearchColumn>
        {
            new()
            {
                FieldName = "BillNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "EsBillNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "DocumentStatus",
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new()
            {
                FieldName = "Date",
                Op = DataQueryOp.Between,
                InputCtrl = InputCtrlType.DateRange
            },
            new()
            {
                FieldName = "BillType",
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new()
            {
                FieldName = "WarehouseNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "WarehouseName",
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
                FieldName = "Entries_SrcOwnerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_SrcOwnerName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_DestOwnerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "Entries_DestOwnerName",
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
                FieldName = "Entries_ContainerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new()
            {
                FieldName = "PushFlag",
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            }
        };
    }

    /// <summary>
    /// 自定义默认显示字段
    /// </summary>
    /// <returns></returns>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Some fields shown by default, such as Entries_WhLocNumber, Entries_Qty and the
        // audit-trail columns, are not in the default search list above.
        return new List<string>
        {
            "BillNo",
            "DocumentStatus",
            "Date",
            "BillType",
            "WarehouseNumber",
            "WarehouseName",
            "PushFlag",
            "EsBillNo",
            "Entries_Seq",
            "Entries_MaterialNumber",
            "Entries_MaterialName",
            "Entries_SrcOwnerNumber",
            "Entries_SrcOwnerName",
            "Entries_DestOwnerNumber",
            "Entries_DestOwnerName",
            "Entries_WhAreaNumber",
            "Entries_WhAreaName",
            "Entries_WhLocNumber",
            "Entries_WhLocName",
            "Entries_Qty",
            "Entries_UnitNumber",
            "Entries_UnitName",
            "Entries_ContainerNumber",
            "Entries_AuxPropValueNumber",
            "Entries_AuxPropValueName",
            "Entries_EntryMemo",
            "CreateTime",
            "CreateUserName",
            "UpdateTime",
            "UpdateUserName",
            "IsCancel",
            "CancelTime",
            "CancelUserName"
        };
    }

    /// <summary>
    /// 自定义物资查询权限过滤
    /// </summary>
    /// <param name="columnInfos"></param>
    /// <param name="input"></param>
    /// <param name="query"></param>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
    {
        // These restrictions are added to the query before the base paging logic runs, so every
        // page it returns is already filtered.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
        // The owner filter is applied twice, once to the source owner column and once to the
        // destination owner column of the entries.
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_SrcOwnerId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_DestOwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    /// <summary>
    /// 保存前操作
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeAdd(Core.Entity.StkOwnerTransfer entity)
    {
        // The base preparation runs first, and then the same checks used for updates are applied.
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// 修改前操作
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeUpdate(Core.Entity.StkOwnerTransfer entity)
    {
        // This runs the same validation as adding, so an edited bill must meet every rule a new
        // one does.
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }
    
    /// <summary>
    /// 保存前统一处理
    /// </summary>
    /// <param name="entity"></param>
    /// <exception cref="Exception"></exception>
    private void BeforeSaveHandle(Core.Entity.StkOwnerTransfer entity)
    {
        // A WarehouseId of 0 means no warehouse was chosen, and the save is rejected before any
        // database query.
        if (entity.WarehouseId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1023);
        }
        // The bill type must be one registered under this entity's EntityName and is matched by
        // Number, which is the same set offered as list filter options.
        var isExist = Rep.Context.Queryable<Core.Entity.StkBillType>()
            .Any(u => u.EntityName == EntityName && u.Number == entity.BillType);
        if (!isExist)
        {
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        }

        // A bill with null Entries is saved after the header checks only, while an empty list
        // passes through the steps below with nothing to check.
        if (entity.Entries == null) return;
        //自动添加辅助属性值
        AuxPropValueService.FillAndSaveValue(entity.Entries);
        //查询物料信息
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        // All materials the entries use are loaded in one query before the loop instead of one
        // query per entry, and IncludeNavCol also loads their navigation columns.
        var materials = Rep.Change<Core.Entity.BdMaterial>().AsQueryable()
            .IncludeNavCol()
            .Where(u => materialIds.Contains(u.Id))
            .ToList();
        // Entries are checked in order, and the first broken rule throws and stops the whole save.
        foreach (var entry in entity.Entries)
        {
            // Zero ids mean an unset material, unit, owner, area or location, and each has its own
            // error code.
            if (entry.MaterialId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1020);
            }

            if (entry.UnitId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1021);
            }

            if (entry.SrcOwnerId == 0)
            {
                throw Oops.Bah(StkErrorCode.StkOwnerTransfer1001);
            }

            if (entry.DestOwnerId == 0)
            {
                throw Oops.Bah(StkErrorCode.StkOwnerTransfer1002);
            }

            // Zero and negative quantities are both rejected.
            if (entry.Qty <= 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1026);
            }

            if (entry.WhAreaId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1005);
            }

            if (entry.WhLocId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1006);
            }

            //如果物料不是批次管理的，批次号要为空
            var material = materials.First(u => u.Id == entry.MaterialId);
            // The lookup above uses First, so a MaterialId that matched no loaded material throws
            // InvalidOperationException here. For a material without batch management, any
            // non-empty BatchNo is an error.
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
            {
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            }

            //如果物料不是有效期管理的（保质期），生产日期要为空
            if (!material.IsKfPeriod)
            {
                // With IsKfPeriod false, neither a production date nor an expiry date may be
                // given, and when it is true neither date is checked here.
                if (entry.ProduceDate.HasValue)
                {
                    throw Oops.Bah(StkErrorCode.Stk1027, material.Number);
                }
            }

            //如果物料不是有效期管理的（有效期至），有效期要为空
            if (!material.IsKfPeriod)
            {
                if (entry.ExpiryDate.HasValue)
                {
                    throw Oops.Bah(StkErrorCode.Stk1028, material.Number);
                }
            }

            // New entries get a Yitter id before saving so the barcode entries below can reference
            // it.
            if (entry.EntryId == 0)
            {
                entry.EntryId = YitIdHelper.NextId();
            }
            // This pattern is true only when BarcodeEntries is not null and has at least one item.
            if (entry.BarcodeEntries is { Count: > 0 })
            {
                //校验是否有重复的库存码
                var repeatBarcodeIds = entry.BarcodeEntries
                    .GroupBy(u => u.BarcodeId)
                    .Where(u => u.Count() > 1)
                    .Select(u => u.Key)
                    .ToList();
                // The check covers a single entry: barcodes 11, 12 and 11 fail with "11", but the
                // same barcode in two different entries passes.
                if (repeatBarcodeIds.Count > 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", repeatBarcodeIds));
                }
                //判断条码分录数量汇总是否等于单据分录数量
                var barcodeEntryQtySum = entry.BarcodeEntries.Sum(u => u.Qty);
                // For example, an entry Qty of 10 passes with barcode quantities 4 and 6 but fails
                // with 4 and 5, and the error reports the entry Seq.
                if (entry.Qty != barcodeEntryQtySum)
                {
                    throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                }
                //给条码的关联分录的ID和分录序号赋值
                foreach (var barcodeEntry in entry.BarcodeEntries)
                {
                    // Each barcode entry records its parent entry's id and sequence, which the
                    // barcode change records later refer back to.
                    barcodeEntry.RelEntryId = entry.EntryId;
                    barcodeEntry.RelEntrySeq = entry.Seq;
                }
            }
        }
    }

    /// <summary>
    /// 审核前操作
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeAudit(Core.Entity.StkOwnerTransfer entity)
    {
        // Inventory is posted after the base audit step, and a failure there throws before the
        // after-audit barcode update runs.
        base.OnBeforeAudit(entity);
        UpdateInventory(entity);
    }

    /// <summary>
    /// 审核后操作
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnAfterAudit(Core.Entity.StkOwnerTransfer entity)
    {
        base.OnAfterAudit(entity);
        // Barcode records are updated only after the audit itself has gone through.
        UpdateBarcodeInfo(entity);
    }

    /// <summary>
    /// 反审核前操作
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeUnAudit(Core.Entity.StkOwnerTransfer entity)
    {
        base.OnBeforeUnAudit(entity);
        // A bill already pushed on cannot be unaudited.
        if (entity.PushFlag == PushFlag.Yes)
        {
            throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo);
        }

        // The rollback is found by EntityName, bill id and the same "审核" tag that UpdateInventory
        // posts under.
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    /// <summary>
    /// 反审核后操作
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnAfterUnAudit(Core.Entity.StkOwnerTransfer entity)
    {
        base.OnAfterUnAudit(entity);

        // Barcode rollback is called only when at least one entry carries barcode entries.
        var hasBarcode = entity.Entries.Any(u => u.BarcodeEntries is { Count: > 0 });
        if (hasBarcode)
        {
            BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
        }
    }

    /// <summary>
    /// 更新条码信息
    /// </summary>
    /// <param name="entity"></param>
    private void UpdateBarcodeInfo(Core.Entity.StkOwnerTransfer entity)
    {
        // This gathers barcode entries from all entries, so quantity totals can span the whole
        // bill.
        var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries).ToList();

        //处理条码变动
        var barcodeChanges = entity.Entries.SelectMany(entry =>
        {
            // OpQty is the total for this barcode across the whole bill and is applied with
            // Replace. For example, barcode 7 with 3 in one entry and 2 in another gives OpQty 5
            // on both change records. The source area and location stay null, the destination is
            // the entry's own area and location, and the owner changes from source to destination.
            return entry.BarcodeEntries.Select(barcodeEntry => new BdBarcodeChange()
            {
                OpTranId = null,
                BarcodeId = barcodeEntry.BarcodeId,
                OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId)
                    .Sum(v => v.Qty),
                OpQtyType = OpQtyType.Replace,
                CurStatus = barcodeEntry.Barcode.Status,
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
                SrcOwnerId = entry.SrcOwnerId,
                DestOwnerId = entry.DestOwnerId
            });
        }).ToList();
        // All change records for the bill are sent in one call.
        BarcodeService.UpdateBarcodeInfo(barcodeChanges);
    }

    /// <summary>
    /// 更新库存
    /// </summary>
    /// <param name="entity"></param>
    private void UpdateInventory(Core.Entity.StkOwnerTransfer entity)
    {
        // Each entry yields two changes at the same location, batch, container and auxiliary
        // value: an out of -Qty for the source owner and an in of +Qty for the destination owner.
        // For example, an entry Qty of 5 gives -5 and +5, so the location's total stays the same.
        var invChanges = entity.Entries.SelectMany(u => new List<StkInvChange>()
        {
            new()
            {
                InvLogType = Core.Enum.StkInvLogType.OutOwnerTransfer,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = -u.Qty,
                UnitId = u.UnitId,
                WhLocId = u.WhLocId,
                SourceWhLocId = null,
                ContainerId = u.ContainerId,
                OwnerId = u.SrcOwnerId,
                AuxPropValueId = u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType = entity.BillType,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = null
            },
            new StkInvChange()
            {
                InvLogType = Core.Enum.StkInvLogType.InOwnerTransfer,
                MaterialId = u.MaterialId,
                BatchNo = u.BatchNo,
                ProduceDate = u.ProduceDate,
                ExpiryDate = u.ExpiryDate,
                Qty = u.Qty,
                UnitId = u.UnitId,
                WhLocId = u.WhLocId,
                SourceWhLocId = null,
                ContainerId = u.ContainerId,
                OwnerId = u.DestOwnerId,
                AuxPropValueId = u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType = entity.BillType,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = null
            }
        }).ToList();
        // The "审核" tag used here is the one OnBeforeUnAudit passes when it rolls back these
        // changes.
        InventoryService.UpdateInventory(invChanges, "审核");
    }

    /// <summary>
    /// 复制为新增
    /// </summary>
    /// <returns></returns>
    [HttpGet("copyForEdit")]
    public async Task<Core.Entity.StkOwnerTransfer> CopyForEdit([FromQuery] IdInput input)
    {
        // The bill is loaded with its navigation columns, so the copy includes its entries.
        var entity = await Rep.AsQueryable()
            .IncludeNavCol()
            .FirstAsync(u => u.Id == input.Id);
        // Clearing Id and BillNo makes a later save create a new bill. The audit, cancel and
        // update fields are cleared, and the creation time is reset to now.
        entity.Id = 0;
        entity.BillNo = null;
        entity.DocumentStatus = DocumentStatus.Draft;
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
        // The copy starts as not pushed, so it is not blocked from unauditing the way a pushed
        // bill is.
        entity.PushFlag = PushFlag.No;

        foreach (var entry in entity.Entries)
        {
            // Zeroed entry ids make BeforeSaveHandle assign new EntryIds when the copy is saved,
            // and barcode entries are dropped so the copy does not reuse the original's barcodes.
            entry.Id = 0;
            entry.EntryId = 0;
            entry.BarcodeEntries = new List<Core.Entity.StkOwnerTransferBarcodeEntry>();
        }

        // The copy is returned without being saved, and saving it goes through the normal add
        // path.
        return entity;
    }
}
