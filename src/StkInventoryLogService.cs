/*
 * Exposes the inventory log through LanvirexBaseService with the same shape as the lock log
 * service. Add and update keep their base behaviour for in-process callers but carry NonAction so
 * they are not HTTP actions. Delete, import and the import template are hidden and throw
 * NotSupportedException. The view region defines the default search fields, a default column list
 * that also includes source area and location fields, and the warehouse, area and owner filters
 * applied before the base class pages a custom query.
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
/// 库存日志服务
/// </summary>
[ApiDescriptionSettings(new string[] { "默认业务分组" }, Name = "StkInventoryLog", Order = 100)]
public class StkInventoryLogService : LanvirexBaseService<StkInventoryLog>, IDynamicApiController, ITransient
{
    // All state sits in the base class: the injected provider and repository are passed through,
    // and no fields are declared here.
    public StkInventoryLogService(IServiceProvider serviceProvider, SqlSugarRepository<StkInventoryLog> rep) : base(serviceProvider, rep)
    {

    }

    // Overridden only to carry NonAction: the base insert and its long result stay usable from
    // code, but the method is not exposed as an action.
    [NonAction]
    public override Task<long> AddAsync(StkInventoryLog input)
    {
        return base.AddAsync(input);
    }

    // Keeps the base update for internal callers and removes only its HTTP exposure.
    [NonAction]
    public override Task UpdateAsync(StkInventoryLog input)
    {
        return base.UpdateAsync(input);
    }

    // Any caller gets NotSupportedException, so inventory log rows are not deleted through this
    // service.
    [NonAction]
    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        throw new NotSupportedException();
    }

    // Import is refused outright, and the file argument is ignored.
    [NonAction]
    public override Task Import(IFormFile file)
    {
        throw new NotSupportedException();
    }

    // No template is generated, and calling this method throws.
    [NonAction]
    public override Task<FileContentResult> ImportTemplate()
    {
        throw new NotSupportedException();
    }

    #region 视图

    // Returns a new list of sixteen search fields on each call. InvLogType is the only exact
    // match, using Equals with a select control. The other fields are Like matches entered through
    // text inputs, covering bill numbers, material, batch, owner, warehouse, area, location and
    // container.
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {

        return [
        new LiteSearchColumn(){FieldName = "InvLogType" ,Op = DataQueryOp.Equals,InputCtrl = InputCtrlType.Select},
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

    // Lists the thirty-one default columns in display order. Compared with the lock log list, it
    // adds SourceWhAreaNumber, SourceWhAreaName, SourceWhLocNumber and SourceWhLocName between
    // ContainerNumber and RelSourceBillNo. Because the names are unchecked strings, a renamed
    // entity property must also be renamed here.
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
            "InvLogType", 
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
            "SourceWhAreaNumber" ,
            "SourceWhAreaName" ,
            "SourceWhLocNumber" ,
            "SourceWhLocName" ,
            "RelSourceBillNo" ,
            "CreateTime" ,
            "CreateUserName" ,
            "GroupName",
            ];
    }

    // The three filters are added to the query before the base hook runs, so whatever the base
    // does next works on a query that already holds the warehouse, area and owner conditions.
    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        // The id column names are passed as strings and must match the queried view. Warehouse,
        // area and owner are filtered, but the source area and location columns are not.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "WhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
    #endregion
}
