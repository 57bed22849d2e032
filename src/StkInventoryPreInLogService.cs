/*
 * Serves the paged custom query for stock pre-in log records and keeps the write side closed to
 * API callers. Add and update are hidden from the API and pass through to the base service, while
 * delete, import and the import template are also hidden and throw. The query hooks supply the
 * default search fields and result columns. Before each page query runs, warehouse, warehouse area
 * and owner filters are attached to the query, and only then does the base hook run.
 */
using System.Linq.Dynamic.Core;

namespace Lanvirex.Application;

[ApiDescriptionSettings("默认业务分组", Name = "StkInventoryPreInLog", Order = 100)]
public class StkInventoryPreInLogService : LanvirexBaseService<StkInventoryPreInLog>
{
    public StkInventoryPreInLogService(
        IServiceProvider serviceProvider, SqlSugarRepository<StkInventoryPreInLog> rep) : base(serviceProvider, rep) { }

    /// <summary>
    /// NonAction keeps this out of the published endpoints, so records can still be added from
    /// server code through the base implementation but not by an API call.
    /// </summary>
    [NonAction]
    public override Task<long> AddAsync(StkInventoryPreInLog input) => base.AddAsync(input);

    /// <summary>
    /// Hidden from the API in the same way as AddAsync; in-process callers still reach the base
    /// update unchanged.
    /// </summary>
    [NonAction]
    public override Task UpdateAsync(StkInventoryPreInLog input) => base.UpdateAsync(input);

    /// <summary>
    /// Deleting log rows is not possible through this service: the method is hidden from the API
    /// and throws NotSupportedException for any in-process caller too.
    /// </summary>
    [NonAction]
    public override Task<List<ExecResult>> DeleteAsync(IdsInput input) => throw new NotSupportedException();

    /// <summary>
    /// Import and its template both throw and are hidden, so log rows come only through AddAsync.
    /// </summary>
    [NonAction]
    public override Task Import(IFormFile file) => throw new NotSupportedException();

    [NonAction]
    public override Task<FileContentResult> ImportTemplate() => throw new NotSupportedException();

    /// <summary>
    /// The log type is matched exactly with a select control. Every other default search field is a
    /// Like match typed into a text input. The passed column info is not consulted, so the set is
    /// the same on every call.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.InvPreInLogType), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.RelBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.MaterialNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.MaterialName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.BatchNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.OwnerNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.OwnerName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.WarehouseNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.WarehouseName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.WhAreaNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.WhAreaName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.WhLocNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.WhLocName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.ContainerNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.RelBillType), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn { FieldName = nameof(StkInventoryPreInLog.RelSourceBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// Also names fields that are shown but not searchable by default, such as RelSeq, the dates,
    /// Qty, UpdatedQty, unit, auxiliary property and the creator fields.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
            nameof(StkInventoryPreInLog.InvPreInLogType),
            nameof(StkInventoryPreInLog.RelBillNo),
            nameof(StkInventoryPreInLog.RelSeq),
            nameof(StkInventoryPreInLog.MaterialNumber),
            nameof(StkInventoryPreInLog.MaterialName),
            nameof(StkInventoryPreInLog.BatchNo),
            nameof(StkInventoryPreInLog.ProduceDate),
            nameof(StkInventoryPreInLog.ExpiryDate),
            nameof(StkInventoryPreInLog.Qty),
            nameof(StkInventoryPreInLog.UpdatedQty),
            nameof(StkInventoryPreInLog.UnitNumber),
            nameof(StkInventoryPreInLog.UnitName),
            nameof(StkInventoryPreInLog.OwnerNumber),
            nameof(StkInventoryPreInLog.OwnerName),
            nameof(StkInventoryPreInLog.AuxPropValueNumber),
            nameof(StkInventoryPreInLog.AuxPropValueName),
            nameof(StkInventoryPreInLog.WarehouseNumber),
            nameof(StkInventoryPreInLog.WarehouseName),
            nameof(StkInventoryPreInLog.WhAreaNumber),
            nameof(StkInventoryPreInLog.WhAreaName),
            nameof(StkInventoryPreInLog.WhLocNumber),
            nameof(StkInventoryPreInLog.WhLocName),
            nameof(StkInventoryPreInLog.ContainerNumber),
            nameof(StkInventoryPreInLog.RelSourceBillNo),
            nameof(StkInventoryPreInLog.CreateTime),
            nameof(StkInventoryPreInLog.CreateUserName),
            nameof(StkInventoryPreInLog.GroupName),
        ];
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
    {
        // Each filter extension gets the query's column info, the service provider and the name of
        // the id column it applies to in this entity's query.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "WhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "OwnerId");

        // The base hook runs last, so it sees the query with all three filters already attached.
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
}
