/*
 * Manages assembly/disassembly stock bills, where each header carries entries and each entry
 * carries sub-entries, through the shared bill base service. Query hooks set up list columns,
 * default search fields and warehouse, area and owner row filters. The add and update hooks check
 * the header and every entry and sub-entry, set the bill direction from the bill type, and assign
 * missing entry ids and parent links. Audit turns entries and sub-entries into inventory changes
 * of opposite sign, and un-audit rolls them back under the same entity key and tag. Push hands one
 * bill at a time to the external sync service, and ResetPush clears its flag.
 */
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Stk;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Yitter.IdGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanvirex.Application.Model;

namespace Lanvirex.Application;

/// <summary>
/// 组装拆卸单服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Order = 100, Name = "StkAssembledApp")]
public class StkAssembledAppService : StkBaseBillService<StkAssembledApp>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Key that ties this bill to its StkBillType rows, to the RelBillKey of its inventory changes
    /// and to the rollback on un-audit, so all three must use the same value.
    /// </summary>
    protected string EntityName => "StkAssembledApp";



    public StkAssembledAppService(IServiceProvider serviceProvider,
        SqlSugarRepository<StkAssembledApp> rep) : base(serviceProvider, rep)
    {
    }

    #region 自定义查询

    /// <summary>
    /// Reuses the base column list and fills the BillType column's dropdown with the bill types
    /// registered for this entity. First throws if the base list has no BillType column.
    /// </summary>
    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var queryColumns = base.GetCustomQueryListColumns(columnInfos);
        var billTypeColumn = queryColumns.First(u => u.FieldName == "BillType");
        // GetAwaiter().GetResult() blocks the request thread until the bill types have loaded.
        var billTypes = ServiceProvider.GetService<StkBillTypeService>().GetBillType(EntityName).GetAwaiter().GetResult();
        billTypeColumn.Options = billTypes.Select(u => new SelectOption { Value = u.Number, Title = u.Name }).ToList();
        return queryColumns;
    }

    /// <summary>
    /// Default search panel. Text fields match with Like, status, type and push flag use a select
    /// with Equals, and Date takes a range with Between. Entries_ names are entry-level fields, so
    /// matching one can select a bill through any of its entries.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
            new LiteSearchColumn
            {
                FieldName = "BillNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "EsBillNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "DocumentStatus",
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new LiteSearchColumn
            {
                FieldName = "Date",
                Op = DataQueryOp.Between,
                InputCtrl = InputCtrlType.DateRange
            },
            new LiteSearchColumn
            {
                FieldName = "BillType",
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            },
            new LiteSearchColumn
            {
                FieldName = "WarehouseNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "WarehouseName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "DepartmentNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "DepartmentName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_MaterialNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_MaterialName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_BatchNo",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_WhAreaNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_WhAreaName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_WhLocNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_WhLocName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_ContainerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_OwnerNumber",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "Entries_OwnerName",
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input
            },
            new LiteSearchColumn
            {
                FieldName = "PushFlag",
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select
            }
        ];
    }

    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Default visible columns: header fields first, then the Entries_ row fields, then the
        // create, update and cancel audit fields.
        return [
            "BillNo",
            "DocumentStatus",
            "Date",
            "BillType",
            "WarehouseNumber",
            "WarehouseName",
            "DepartmentNumber",
            "DepartmentName",
            "PushFlag",
            "EsBillNo",

            "Entries_Seq",
            "Entries_MaterialNumber",
            "Entries_MaterialName",
            "Entries_BatchNo",
            "Entries_WhAreaNumber",
            "Entries_WhAreaName",
            "Entries_WhLocNumber",
            "Entries_WhLocName",
            "Entries_Qty",
            "Entries_UnitNumber",
            "Entries_UnitName",
            "Entries_OwnerNumber",
            "Entries_OwnerName",
            "Entries_EntryMemo",

            "CreateTime",
            "CreateUserName",
            "UpdateTime",
            "UpdateUserName",
            "IsCancel",
            "CancelTime",
            "CancelUserName"
        ];
    }

    /// <summary>
    /// Narrows the query to the user's warehouses, warehouse areas and owners before the base
    /// paging logic runs, so totals and pages only count rows that pass these filters.
    /// </summary>
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
    {
        // 添加仓库 只能看到自己仓库的
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        // 添加仓库区域 只能看到自己仓区域的
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
        // 添加仓库区域 只能看到自己仓区域的
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_WhAreaId");
        // 添加委托人过滤器
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");

        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
    #endregion

    #region 保存相关

    protected override void OnBeforeAdd(StkAssembledApp entity)
    {
        // The base hook runs first, and then the shared validation. Update goes through the same
        // path, so edited bills meet the same rules as new ones.
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkAssembledApp entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Stops at the first broken rule by throwing an Oops error code. Entry ids and sub-entry links
    /// assigned before a later failure stay on the in-memory objects.
    /// </summary>
    private void BeforeSaveHandle(StkAssembledApp entity)
    {
        // 检查仓库
        if (entity.WarehouseId == 0)
        {
            throw Oops.Bah(StkErrorCode.Stk1023);
        }

        // 检查单据类型
        if (!Rep.Context.Queryable<StkBillType>().Any(u => u.EntityName == EntityName && u.Number == entity.BillType))
        {
            throw Oops.Bah(StkErrorCode.Stk1024, entity.BillType);
        }

        // When Entries is null, validation ends here, so AffairType is not set and no entry ids
        // are assigned.
        if (entity.Entries == null)
        {
            return;
        }

        // Fills and saves auxiliary property values for the entries before the material lookup
        // below.
        AuxPropValueService.FillAndSaveValue(entity.Entries, "MaterialId", "AuxPropValueId", "AuxPropValue", true);

        // Loads every referenced material in one query. Distinct keeps duplicate material ids from
        // repeating in the IN list.
        var materialIds = entity.Entries.Select(u => u.MaterialId).Distinct().ToList();
        var matList = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where(u =>
            materialIds.Contains(u.Id)).ToList();

        // Sets the bill direction. Bill type "ZZD" gives In, and any other registered type gives
        // Out. UpdateInventory reads this value to choose signs and log types, so the hooks must
        // set it before an audit.
        entity.AffairType = entity.BillType == "ZZD" ? AffairType.In : AffairType.Out;
        foreach (var entry in entity.Entries)
        {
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

            // Quantities must be positive here. The stock direction comes only from AffairType in
            // UpdateInventory, never from the sign the user enters.
            if (entry.Qty <= 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1026);
            }

            if (entry.WhAreaId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1017);
            }

            if (entry.WhLocId == 0)
            {
                throw Oops.Bah(StkErrorCode.Stk1018);
            }

            // Throws InvalidOperationException if the material id has no row in the query result.
            var material = matList.First(u => u.Id == entry.MaterialId);

            // 有无批次管理
            if (material.IsBatchManage && string.IsNullOrEmpty(entry.BatchNo))
            {
                throw Oops.Bah(StkErrorCode.Stk1001, material.Number);
            }
            if (!material.IsBatchManage && !string.IsNullOrEmpty(entry.BatchNo))
            {
                throw Oops.Bah(StkErrorCode.Stk1002, material.Number);
            }

            // 雪花Id
            if (entry.EntryId == 0)
            {
                entry.EntryId = YitIdHelper.NextId();
            }

            // Sub-entries follow the same steps as entries, but their materials are loaded with a
            // separate query for each entry.
            AuxPropValueService.FillAndSaveValue(entry.SubEntries, "MaterialId", "AuxPropValueId", "AuxPropValue", true);

            var subMaterialIds = entry.SubEntries.Select(u => u.MaterialId).Distinct().ToList();
            var subMatList = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where(u =>
                subMaterialIds.Contains(u.Id)).ToList();

            foreach (var subEntry in entry.SubEntries)
            {
                // Links a sub-entry to its parent entry. This must come after the parent's EntryId
                // is assigned above, or a new sub-entry would be linked to 0.
                if (subEntry.RelEntryId == 0)
                {
                    subEntry.RelEntryId = entry.EntryId;
                }

                if (subEntry.MaterialId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1020);
                }

                if (subEntry.UnitId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1021);
                }

                if (subEntry.OwnerId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1022);
                }

                if (subEntry.Qty <= 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1026);
                }

                if (subEntry.WhAreaId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1017);
                }

                if (subEntry.WhLocId == 0)
                {
                    throw Oops.Bah(StkErrorCode.Stk1018);
                }

                // Throws InvalidOperationException if the sub-entry's material id has no row in
                // the query result.
                var subMaterial = subMatList.First(u => u.Id == subEntry.MaterialId);

                // 有无批次管理
                if (subMaterial.IsBatchManage && string.IsNullOrEmpty(subEntry.BatchNo))
                {
                    throw Oops.Bah(StkErrorCode.Stk1001, subMaterial.Number);
                }
                if (!subMaterial.IsBatchManage && !string.IsNullOrEmpty(subEntry.BatchNo))
                {
                    throw Oops.Bah(StkErrorCode.Stk1002, subMaterial.Number);
                }

                // 雪花Id
                if (subEntry.EntryId == 0)
                {
                    subEntry.EntryId = YitIdHelper.NextId();
                }
            }
        }
    }

    #endregion

    #region 推送

    /// <summary>
    /// 推送
    /// </summary>
    /// <param name="input">Ids: 单据Id列表</param>
    [HttpPost("push")]
    public Task<List<ExecResult>> Push(IdsInput input)
    {
        // ExecActions runs the lambda once per id and collects a result for each one. The work
        // runs synchronously, and Task.FromResult only wraps the finished list.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = Rep.GetFirst(u => u.Id == id);
            if (entity == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }

            // A bill already marked as pushed is refused until ResetPush sets its flag back to No.
            if (entity.PushFlag == PushFlag.Yes)
            {
                throw Oops.Bah(StkErrorCode.Stk1029, entity.BillNo);
            }

            // The sync setting is looked up by a fixed number, and its EsType and Number are
            // passed to the external push.
            var esSyncPushSetting =
                ServiceProvider.GetService<SqlSugarRepository<EsSyncPushSetting>>().GetFirst(u => u.Number == "stkAssembledApp");
            if (esSyncPushSetting == null)
            {
                throw Oops.Bah(StkErrorCode.Stk1031, "stkAssembledApp");
            }

            string esType = esSyncPushSetting?.EsType;
            string number = esSyncPushSetting?.Number;

            // Pushes by bill number and keeps only the first result of the returned list.
            var result = ServiceProvider.GetService<ExternalSyncService>().Push(
                new EsSyncPushInput2 { BillNo = entity.BillNo, SettingNumber = number, EsType = esType })
                .GetAwaiter().GetResult().First();
            // A non-success status becomes an error carrying the external system's message.
            if (result.Status != EsSyncHandleStatus.Success)
            {
                throw Oops.Bah(result.Message);
            }

            if (result.Status != EsSyncHandleStatus.Success)
            {
                throw Oops.Bah(result.Message);
            }

            // On success, the external message becomes this id's result text.
            return result.Message;
        }));
    }

    /// <summary>
    /// 重置推送标记
    /// </summary>
    [HttpPost("resetPush")]
    public Task<List<ExecResult>> ResetPush(IdsInput input)
    {
        // Sets PushFlag back to No whatever its current value, so Push accepts the bill again. It
        // only checks that the bill exists.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = Rep.GetFirst(u => u.Id == id);
            if (entity == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }

            entity.PushFlag = PushFlag.No;
            Rep.Update(entity);
            // Returns a localized message with the bill number filled into {0}.
            return (string)L.Text["单据编号：{0} 重置推送成功", entity.BillNo];
        }));
    }
    #endregion

    #region 审核相关

    protected override void OnBeforeAudit(StkAssembledApp entity)
    {
        // Base audit checks run first, and then inventory is posted as part of the audit step.
        base.OnBeforeAudit(entity);
        UpdateInventory(entity);
    }

    protected override void OnBeforeUnAudit(StkAssembledApp entity)
    {
        base.OnBeforeUnAudit(entity);

        // 更新库存
        InventoryService.RollbackInventory(EntityName, entity.Id, "审核");
    }

    /// <summary>
    /// 更新库存
    /// </summary>
    /// <param name="entity"></param>
    private void UpdateInventory(StkAssembledApp entity)
    {
        var invChanges = new List<StkInvChange>();
        foreach (var entry in entity.Entries)
        {
            // The entry change keeps the bill, entry id and sequence in its Rel* fields, so each
            // stock movement can be traced back to its line.
            invChanges.Add(new StkInvChange()
            {
                InvLogType = entity.AffairType == AffairType.Out ? StkInvLogType.ZzdczCk : StkInvLogType.ZzdzzRk,
                MaterialId = entry.MaterialId,
                BatchNo = entry.BatchNo,
                ProduceDate = entry.ProduceDate,
                ExpiryDate = entry.ExpiryDate,
                Qty = entity.AffairType == AffairType.Out ? -entry.Qty : entry.Qty,
                UnitId = entry.UnitId,
                WhLocId = entry.WhLocId.GetValueOrDefault(),
                SourceWhLocId = null,
                ContainerId = entry.ContainerId,
                OwnerId = entry.OwnerId,
                AuxPropValueId = entry.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType = entity.BillType,
                RelSeq = entry.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = entry.EntryId,
                RelSourceBillNo = null
            });

            // Sub-entries move in the opposite direction to their parent entry, with matching log
            // types.
            invChanges.AddRange(entry.SubEntries.Select(subEntry => new StkInvChange()
            {
                InvLogType = entity.AffairType == AffairType.Out ? StkInvLogType.ZzdczRk : StkInvLogType.ZzdzzCk,
                MaterialId = subEntry.MaterialId,
                BatchNo = subEntry.BatchNo,
                ProduceDate = subEntry.ProduceDate,
                ExpiryDate = subEntry.ExpiryDate,
                Qty = entity.AffairType == AffairType.Out ? subEntry.Qty : -subEntry.Qty,
                UnitId = subEntry.UnitId,
                WhLocId = subEntry.WhLocId.GetValueOrDefault(),
                SourceWhLocId = null,
                ContainerId = subEntry.ContainerId,
                OwnerId = subEntry.OwnerId,
                AuxPropValueId = subEntry.AuxPropValueId,
                RelBillKey = EntityName,
                RelBillNo = entity.BillNo,
                RelBillType = entity.BillType,
                RelSeq = subEntry.Seq,
                RelBillId = entity.Id,
                RelBillEntryId = subEntry.EntryId,
                RelSourceBillNo = null
            }));
        }

        // Posts all changes in a single call under the "审核" tag, the same tag the un-audit
        // rollback uses.
        InventoryService.UpdateInventory(invChanges, "审核", true);
    }
    #endregion
}
