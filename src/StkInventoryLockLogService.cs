/*
 * Exposes the inventory lock log as a service built on LanvirexBaseService, and its overrides
 * decide which base operations stay reachable. Add and update still run the base logic for callers
 * inside the application, but they carry NonAction so ASP.NET Core does not route them as HTTP
 * actions. Delete, import and the import template are hidden the same way and also throw
 * NotSupportedException. The view region supplies the default search fields, the default column
 * list and the filters added to a custom query before the base class pages it.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Model;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 库存锁定日志服务
/// </summary>
[ApiDescriptionSettings(new string[] { "默认业务分组" }, Name = "StkInventoryLockLog", Order = 100)]
public class StkInventoryLockLogService : LanvirexBaseService<StkInventoryLockLog>, IDynamicApiController, ITransient
{
    // The provider and repository go straight to the base constructor, and this class declares no
    // fields of its own, so all state is held by the base.
    public StkInventoryLockLogService(IServiceProvider serviceProvider, SqlSugarRepository<StkInventoryLockLog> rep) : base(serviceProvider, rep)
    {

    }

    // Overridden only to attach NonAction: in-process callers still get the base insert and its
    // returned long, but the method is not an action.
    [NonAction]
    public override Task<long> AddAsync(StkInventoryLockLog input)
    {
        return base.AddAsync(input);
    }

    // Same pattern as AddAsync: the base update runs unchanged, and only HTTP exposure is removed.
    [NonAction]
    public override Task UpdateAsync(StkInventoryLockLog input)
    {
        return base.UpdateAsync(input);
    }

    // Hidden and disabled, so any caller gets NotSupportedException and no lock log rows are
    // removed through this service.
    [NonAction]
    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        throw new NotSupportedException();
    }

    // Import is disabled the same way, and the uploaded file is never read.
    [NonAction]
    public override Task Import(IFormFile file)
    {
        throw new NotSupportedException();
    }

    // Throws rather than building a template, so no import template is produced for this entity.
    [NonAction]
    public override Task<FileContentResult> ImportTemplate()
    {
        throw new NotSupportedException();
    }

    #region 视图

    // Builds a new list of sixteen search fields on each call. Only the lock log type is an exact
    // Equals match picked from a select control. Every other field is a Like match typed into a
    // text input.
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {

        return [
        new LiteSearchColumn(){FieldName = "InvLockLogType" ,Op = DataQueryOp.Equals,InputCtrl = InputCtrlType.Select},
        new LiteSearchColumn(){FieldName = "RelBillNo" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "MaterialNumber" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "MaterialName" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "BatchNo" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "OwnerNumber" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "OwnerName" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "WarehouseNumber" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "WarehouseName" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "WhAreaNumber" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "WhAreaName" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "WhLocNumber" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "WhLocName" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "ContainerNumber" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "RelBillType" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        new LiteSearchColumn(){FieldName = "RelSourceBillNo" ,Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input},
        ];
    }

    // Names the columns shown by default, in display order. These are plain strings that the
    // compiler does not check against the entity, so renaming a property means editing this list
    // by hand.
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
        "InvLockLogType",
       "RelBillNo",
       "RelSeq" ,
       "MaterialNumber",
        "MaterialName" ,
       "BatchNo" ,
       "ProduceDate" ,
       "ExpiryDate" ,
       "Qty" ,
       "UpdatedQty" ,
       "UnitNumber",
        "UnitName",
        "OwnerNumber" ,
       "OwnerName" ,
       "AuxPropValueNumber" ,
       "AuxPropValueName" ,
       "WarehouseNumber" ,
       "WarehouseName" ,
       "WhAreaNumber",
        "WhAreaName" ,
       "WhLocNumber" ,
       "WhLocName" ,
       "ContainerNumber" ,
       "RelSourceBillNo" ,
       "CreateTime" ,
       "CreateUserName" ,
       "GroupName",
        ];
    }

    // Adds warehouse, area and owner filters to the query object it receives, and only then calls
    // the base hook, so the base sees a query that already carries all three filters.
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        // Each helper takes the id column by name, so these strings must follow any rename of
        // WarehouseId, WhAreaId or OwnerId in the queried view.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "WhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
    #endregion
}
