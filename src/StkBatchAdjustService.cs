/*
 * Handles batch-adjust bills, each of which moves a quantity of a batch-managed material from a
 * source batch number to a destination batch number at one warehouse location. The list-query
 * overrides set the bill-type options, the default search fields and display fields, and the
 * warehouse, area and owner filters. Before add or update, BeforeSaveHandle checks the header and
 * every entry, and links barcode rows to their entry. Audit posts paired inventory changes, then
 * barcode and batch-trace records. Unaudit rolls these back by the EntityName key and the bill Id.
 * CopyForEdit clones a stored bill as an unsaved draft.
 */
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    /// <summary>
    /// 批次调整单服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "StkBatchAdjust", Order = 100)]
    public class StkBatchAdjustService : StkBaseBillService<StkBatchAdjust>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// Key that ties bill types, inventory changes, barcode changes and batch traces to this
        /// bill kind; the rollbacks at unaudit look records up by this same key and the bill Id.
        /// </summary>
        protected string EntityName { get { return nameof(StkBatchAdjust); } }

        public StkBatchAdjustService(IServiceProvider serviceProvider, SqlSugarRepository<StkBatchAdjust> rep) : base(serviceProvider, rep)
        {
        }

        /// <summary>
        /// 获取导入模型
        /// </summary>
        /// <returns></returns>
        protected override IImportModel GetImportModel()
        {
            return new StkBatchAdjustImportModel();
        }

        /// <inheritdoc/>
        protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            var columns = base.GetCustomQueryListColumns(columnInfos);
            // First throws InvalidOperationException if the base column list has no BillType
            // field.
            var billType = columns.First(u => (u.FieldName == "BillType"));
            // The override is synchronous, so the async bill-type lookup is waited on with
            // GetAwaiter().GetResult().
            var billTypes = ServiceProvider.GetService<StkBillTypeService>().GetBillType(EntityName).GetAwaiter().GetResult();
            // The option value is the bill type Number, which is the same value BeforeSaveHandle
            // checks entity.BillType against.
            billType.Options = billTypes.Select(u => new SelectOption() { Value = u.Number, Title = u.Name }).ToList();
            return columns;
        }

        /// <inheritdoc/>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // Header fields come first, then the Entries_ fields, with Like matching for codes and
            // names and Equals for status, type and push flag.
            List<LiteSearchColumn> result = [
                new () { FieldName = "BillNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "EsBillNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "DocumentStatus", Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
                new () { FieldName = "Date", Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange},
                new () { FieldName = "BillType", Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
                new () { FieldName = "WarehouseNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "WarehouseName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_MaterialNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_MaterialName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_SrcBatchNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_DestBatchNo", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_WhAreaNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_WhAreaName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "Entries_ContainerNumber", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new () { FieldName = "PushFlag", Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select }
            ];
            return result;
        }
        /// <inheritdoc/>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // Sets which fields show by default and in what order: header, then entry fields, then
            // the create, update and cancel audit fields.
            List<string> result = [
                nameof(StkBatchAdjust.BillNo),
                nameof(StkBatchAdjust.DocumentStatus),
                nameof(StkBatchAdjust.Date),
                nameof(StkBatchAdjust.BillType),
                nameof(StkBatchAdjust.WarehouseNumber), 
                nameof(StkBatchAdjust.WarehouseName),
                nameof(StkBatchAdjust.PushFlag),
                nameof(StkBatchAdjust.EsBillNo),
                "Entries_Seq",
                "Entries_MaterialNumber",
                "Entries_MaterialName",
                "Entries_SrcBatchNo",
                "Entries_SrcProduceDate",
                "Entries_SrcExpiryDate",
                "Entries_DestBatchNo",
                "Entries_DestProduceDate",
                "Entries_DestExpiryDate",
                "Entries_WhAreaNumber",
                "Entries_WhAreaName",
                "Entries_WhLocNumber",
                "Entries_WhLocName",
                "Entries_Qty",
                "Entries_UnitNumber",
                "Entries_UnitName",
                "Entries_ContainerNumber",
                "Entries_OwnerNumber",
                "Entries_OwnerName",
                "Entries_AuxPropValueNumber",
                "Entries_AuxPropValueName",
                "Entries_EntryMemo",
                nameof(StkBatchAdjust.CreateTime),
                nameof(StkBatchAdjust.CreateUserName),
                nameof(StkBatchAdjust.UpdateTime),
                nameof(StkBatchAdjust.UpdateUserName),
                nameof(StkBatchAdjust.IsCancel),
                nameof(StkBatchAdjust.CancelTime),
                nameof(StkBatchAdjust.CancelUserName)
                ];
            return result;
        }

        /// <summary>
        /// 查询前操作
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <param name="input"></param>
        /// <param name="query"></param>
        protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
        {
#nullable disable
            //添加仓库过滤
            query.AddWarehouseFilter(columnInfos, ServiceProvider, nameof(StkBatchAdjust.WarehouseId));
            //添加库区过滤
            query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
            //添加货主过滤
            query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
#nullable restore
            // The warehouse, area and owner filters are added to the query before the base hook
            // runs.
            base.BeforeCustomQueryPage(columnInfos, input, query);
        }

        #region 数据处理
        /// <inheritdoc/>
        protected override void OnBeforeAdd(StkBatchAdjust entity)
        {
            base.OnBeforeAdd(entity);
            // Add and update run the same validation after the base hook, so a bill cannot be
            // saved in either path without passing it.
            BeforeSaveHandle(entity);
        }

        /// <inheritdoc/>
        protected override void OnBeforeUpdate(StkBatchAdjust entity)
        {
            base.OnBeforeUpdate(entity);
            BeforeSaveHandle(entity);
        }

        private void BeforeSaveHandle(StkBatchAdjust entity)
        {
            // A zero WarehouseId means no warehouse was chosen.
            if (entity.WarehouseId == 0) { throw Oops.Bah(StkErrorCode.Stk1023); }
            //单据类型验证
            if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
            {
                // The bill type must match a StkBillType row registered under this EntityName,
                // which is the same source as the list options.
                throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
            }
            //明细验证
            if (entity.Entries == null) { return; }

            // Runs before the per-entry checks below, over every entry.
            AuxPropValueService.FillAndSaveValue(entity.Entries, nameof(StkBatchAdjustEntry.MaterialId), nameof(StkBatchAdjustEntry.AuxPropValueId), nameof(StkBatchAdjustEntry.AuxPropValue), true);
            // Entries is known to be non-null here, so the ?? [] fallback is never used; Distinct
            // keeps a single id for materials repeated across entries.
            var materialIds = entity.Entries?.Select(u => u.MaterialId).Distinct().ToList() ?? [];
            // A single query loads every material the entries use, together with its navigation
            // data, and the loop then reads from this list.
            var materials = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where(u => materialIds.Contains(u.Id)).ToList();

            foreach (var entry in entity.Entries!)
            {
                // The checks run in a fixed order, and the first failure throws and aborts the
                // whole save; a zero id means the field is unset.
                if (entry.MaterialId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1020);
                }
                if (entry.UnitId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1021);
                }
                if (entry.OwnerId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1022);
                }
                // Qty must be strictly positive, so the negated Qty posted for the source batch at
                // audit is always a decrease.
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

                // MaterialId is non-zero here, but First still throws InvalidOperationException if
                // no material row has that id.
                var material = materials.First(u => u.Id == entry.MaterialId);

                // Only batch-managed materials can be adjusted, because both a source batch number
                // and a destination batch number are required below.
                if (!material.IsBatchManage)
                {
                    throw Oops.Bah(StkErrorCode.StkBatchAdjust1001, material.Number);
                }

                if (string.IsNullOrEmpty(entry.SrcBatchNo))
                {
                    throw Oops.Bah(StkErrorCode.StkBatchAdjust1002, material.Number);
                }

                if (string.IsNullOrEmpty(entry.DestBatchNo))
                {
                    throw Oops.Bah(StkErrorCode.StkBatchAdjust1003, material.Number);
                }

                // For IsKfPeriod materials all four dates are required, and the checks run in this
                // order: source produce, destination produce, source expiry, destination expiry,
                // so the error code names the first date that is missing.
                if (material.IsKfPeriod)
                {
                    if (entry.SrcProduceDate == null)
                    {
                        throw Oops.Bah(StkErrorCode.StkBatchAdjust1004, material.Number);
                    }
                }

                if (material.IsKfPeriod)
                {
                    if (entry.DestProduceDate == null)
                    {
                        throw Oops.Bah(StkErrorCode.StkBatchAdjust1005, material.Number);
                    }
                }

                if (material.IsKfPeriod)
                {
                    if (entry.SrcExpiryDate == null)
                    {
                        throw Oops.Bah(StkErrorCode.StkBatchAdjust1006, material.Number);
                    }
                }

                if (material.IsKfPeriod)
                {
                    if (entry.DestExpiryDate == null)
                    {
                        throw Oops.Bah(StkErrorCode.StkBatchAdjust1007, material.Number);
                    }
                }
                // A new entry gets its EntryId here, before saving, so its barcode rows can be
                // linked to it just below.
                if (entry.EntryId == 0L)
                {
                    entry.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
                }

                // The null check follows, so a null list is still handled despite the ! operator.
                var barcodeEntries = entry.BarcodeEntries!;

                if (barcodeEntries != null && barcodeEntries.Count > 0)
                {
                    // Finds barcodes listed more than once in this entry, for example barcode ids
                    // [A, B, A] give multi = [A], and the error then reports "A".
                    var multi = barcodeEntries.GroupBy(u => u.BarcodeId).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
                    if (multi.Count > 0)
                    {
                        throw Oops.Bah(StkErrorCode.Stk1007, string.Join(", ", multi));
                    }
                    // Barcode quantities must add up exactly to the entry Qty: an entry of 10 with
                    // barcodes of 4 and 6 passes, while 4 and 5 fails and reports the entry Seq.
                    var sumBarcodeQty = barcodeEntries.Sum(u => u.Qty);
                    if (entry.Qty != sumBarcodeQty)
                    {
                        throw Oops.Bah(StkErrorCode.Stk1013, entry.Seq);
                    }

                    foreach (var barcodeEntry in barcodeEntries)
                    {
                        // Links each barcode row back to its entry by id and sequence.
                        barcodeEntry.RelEntryId = entry.EntryId;
                        barcodeEntry.RelEntrySeq = entry.Seq;
                    }
                }

            }
        }
        #endregion
        
        #region 单据审核

        /// <inheritdoc/>
        protected override void OnBeforeAudit(StkBatchAdjust entity)
        {
            base.OnBeforeAudit(entity);
            // Inventory is posted in the before-audit hook, and barcodes and batch trace in the
            // after-audit hook.
            UpdateInventory(entity);
        }

        /// <inheritdoc/>
        protected override void OnAfterAudit(StkBatchAdjust entity)
        {
            base.OnAfterAudit(entity);
            UpdateBarcodeInfo(entity);
            UpdateBatchTrace(entity);
        }

        private void UpdateBarcodeInfo(StkBatchAdjust entity)
        {
            // Requires every entry to have a non-null BarcodeEntries list, because SelectMany
            // reads each list through the ! operator.
            var allBarcodeEntries = entity.Entries.SelectMany(v => v.BarcodeEntries!).ToList();
            // Builds one change record per barcode row, moving the barcode to the destination
            // batch, dates, location and owner, and leaving the source fields at default.
            var changeInfos = entity.Entries.SelectMany(entry => entry.BarcodeEntries!.Select(barcodeEntry => new BdBarcodeChange
            {
                OpTranId = default,
                BarcodeId = barcodeEntry.BarcodeId,
                OpQty = allBarcodeEntries.Where(v => v.BarcodeId == barcodeEntry.BarcodeId).Sum(v => v.Qty),
                OpQtyType = OpQtyType.Replace,
                CurStatus = barcodeEntry.Barcode!.Status,
                BatchNo = entry.DestBatchNo,
                ProduceDate = entry.DestProduceDate,
                ExpiryDate = entry.DestExpiryDate,
                RelBillKey = EntityName,
                RelBillId = entity.Id,
                RelBillEntryId = entry.EntryId,
                RelBillNo = entity.BillNo,
                RelBillType = entity.BillType,
                RelBillEntrySeq = entry.Seq,
                SrcWhAreaId = default,
                SrcWhLocId = default,
                DestWhAreaId = entry.WhAreaId,
                DestWhLocId = entry.WhLocId,
                SrcOwnerId = default,
                DestOwnerId = entry.OwnerId,
            })).ToList();

            // Barcode Status is read through the Barcode navigation, so it must be loaded on every
            // barcode row.
            BarcodeService.UpdateBarcodeInfo(changeInfos);
        }

        private void UpdateBatchTrace(StkBatchAdjust entity)
        {
            // Each entry yields two trace records: one for the source batch and one for the
            // destination batch, with the same quantity, default dates, and the source batch file
            // status, or Normal when no source batch file is loaded.
            var batchTrace = entity.Entries.SelectMany(entry => new List<BatchTraceInfo>() {
            new () { BatchNo = entry.SrcBatchNo,
                     MaterialId = entry.MaterialId,
                     ProduceDate = default,
                     ExpiryDate = default,
                     BatchStatus = entry.SrcBatchFile?.BatchStatus ?? BdBatchStatus.Normal,
                     Qty = entry.Qty,
                     UnitId = entry.UnitId,
                     SupplierId = default,
                     CustomerId = default,
                     BillKey =EntityName,
                     BillNo = entity.BillNo,
                     BillDate = entity.Date,
                     BillType = entity.BillType,
                     BillEntrySeq = entry.Seq,
                     BillId = entity.Id,
                     BillEntryId = entry.EntryId,
                     OrderBillNo = default,
                    },
            new () { BatchNo = entry.DestBatchNo,
                     MaterialId = entry.MaterialId,
                     ProduceDate = default,
                     ExpiryDate = default,
                     BatchStatus = entry.SrcBatchFile?.BatchStatus ?? BdBatchStatus.Normal,
                     Qty = Math.Abs(entry.Qty),
                     UnitId = entry.UnitId,
                     SupplierId = default,
                     CustomerId = default,
                     BillKey =EntityName,
                     BillNo = entity.BillNo,
                     BillDate = entity.Date,
                     BillType = entity.BillType,
                     BillEntrySeq = entry.Seq,
                     BillId = entity.Id,
                     BillEntryId = entry.EntryId,
                     OrderBillNo = default,
                    }}).ToList();

            // BatchFileService gets the source-and-destination pair for every entry in one call.
            BatchFileService.BatchTrace(batchTrace);
        }
        #endregion

        /// <summary>
        /// 更新并记录库存变更日志
        /// </summary>
        /// <param name="entity"></param>
        private void UpdateInventory(StkBatchAdjust entity)
        {
            // Each entry yields two changes at the same location, container, owner and aux
            // property value, so the stock at that location nets to zero: moving 5 from batch B1
            // to B2 posts -5 on B1 with its source dates and +5 on B2 with its destination dates.
            var changeInfos = entity.Entries.SelectMany(u => new List<StkInvChange>() {
            //原批次：扣减库存
            new()
            {
                InvLogType=StkInvLogType.批次调整单_旧的_不足部分入库,
                MaterialId = u.MaterialId,
                BatchNo = u.SrcBatchNo,
                ProduceDate = u.SrcProduceDate,
                ExpiryDate = u.SrcExpiryDate,
                Qty = -u.Qty,
                UnitId = u.UnitId,
                WhLocId=u.WhLocId,
                SourceWhLocId = default,
                ContainerId=u.ContainerId,
                OwnerId=u.OwnerId,
                AuxPropValueId=u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType=entity.BillType,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = default,
            },
            //目标批次：增加库存
            new()
            {
                InvLogType=StkInvLogType.批次调整单_新的_剩余部分出库,
                MaterialId = u.MaterialId,
                BatchNo = u.DestBatchNo,
                ProduceDate = u.DestProduceDate,
                ExpiryDate = u.DestExpiryDate,
                Qty = u.Qty,
                UnitId = u.UnitId,
                WhLocId=u.WhLocId,
                SourceWhLocId = default,
                ContainerId=u.ContainerId,
                OwnerId=u.OwnerId,
                AuxPropValueId=u.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType=entity.BillType,
                RelSeq = u.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = u.EntryId,
                RelSourceBillNo = default,
            }}).ToList();

            // The "审核" tag here must match the tag passed to RollbackInventory at unaudit, which
            // finds these changes by EntityName and bill Id.
            InventoryService.UpdateInventory(changeInfos, "审核", true);
        }
        #region 单据反审核

        /// <inheritdoc/>
        protected override void OnBeforeUnAudit(StkBatchAdjust entity)
        {
            base.OnBeforeUnAudit(entity);
            // A pushed bill cannot be unaudited, and this check runs before any rollback happens.
            if (entity.PushFlag == PushFlag.Yes) { throw Oops.Bah(StkErrorCode.Stk1019, entity.BillNo); }
            // Reverses the inventory changes posted at audit, using the same key, Id and tag.
            InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
        }

        /// <inheritdoc/>
        protected override void OnAfterUnAudit(StkBatchAdjust entity)
        {
            base.OnAfterUnAudit(entity);
            // Barcode rollback runs only when some entry has barcode rows, and ?. treats a null
            // list as having none; the batch trace is always rolled back.
            if (entity.Entries.Any(u => u.BarcodeEntries?.Count > 0))
            {
                BarcodeService.RollbackBarcodeInfo(EntityName, entity.Id);
            }
            BatchFileService.RollBatchTrace(EntityName, entity.Id);
        }

        #endregion

        /// <summary>
        /// 复制以编辑
        /// </summary>
        /// <param name="input">要复制的业务单Id</param>
        /// <returns></returns>
        [HttpGet("copyForEdit")]
        public async Task<StkBatchAdjust> CopyForEdit([FromQuery] IdInput input)
        {
            // Loads the bill together with its entries and navigation data so that the whole bill
            // can be cloned.
            var sub = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
            // Clears the identity and the approve, cancel, update and push state so the copy
            // starts as an unsaved draft with no bill number.
            sub.Id = 0;
            sub.BillNo = null;
            sub.DocumentStatus = DocumentStatus.Draft;
            sub.ApproveTime = null;
            sub.ApproveUserId = null;
            sub.ApproveUserName = null;
            sub.IsCancel = false;
            sub.CancelTime = null;
            sub.CancelUserId = null;
            sub.CancelUserName = null;
            // CreateTime is set to now rather than cleared.
            sub.CreateTime = DateTime.Now;
            sub.CreateUserId = null;
            sub.CreateUserName = null;
            sub.UpdateTime = null;
            sub.UpdateUserId = null;
            sub.UpdateUserName = null;
            sub.PushFlag = PushFlag.No;
            foreach (var entry in sub.Entries)
            {
                // Zeroing EntryId lets BeforeSaveHandle give each entry a new id when the copy is
                // saved, and the copy carries no barcode rows.
                entry.Id = 0;
                entry.EntryId = 0;
                entry.BarcodeEntries = [];
            }
            // The copy is only returned to the caller, not saved.
            return sub;
        }

    }
}
