/*
 * Exposes package log records as a dynamic API controller over the generic base service, supplying
 * only the default search and display columns for its custom query. Text fields are searched with
 * Like, the log type and operation transaction id by exact match, and creation time as a date
 * range.
 */
using System;
using System.Collections.Generic;
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 条码包装日志服务 🧩
/// </summary>
[ApiDescriptionSettings(new string[] { "默认业务分组" }, Name = "BarPackageLog", Order = 100)]
public class BarPackageLogService : LanvirexBaseService<BarPackageLog>, IDynamicApiController
{
    // Passes the service provider and log repository straight to the base service and does no
    // setup of its own.
    public BarPackageLogService(IServiceProvider serviceProvider,
        SqlSugarRepository<BarPackageLog> rep) : base(serviceProvider, rep)
    {
    }
    // Returns nine search columns, which matches the list capacity given. The set is fixed and
    // does not depend on columnInfos. The log type uses a select control, and creation time uses a
    // date-range picker with a Between match.
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<LiteSearchColumn>(9)
        {
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.PackageBarcode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.Barcode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.LogType), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.MaterialEntityNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.MaterialEntityName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.BarcodeEntityBatchNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.CreateUserName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.CreateTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new LiteSearchColumn() { FieldName = nameof(BarPackageLog.OpTranId), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Input },
        };
    }

    // Returns the ten default field names in list order. These are every searchable field plus
    // BarcodeEntityQty, which is shown but has no search column.
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<string>(10)
        {
            nameof(BarPackageLog.PackageBarcode),
            nameof(BarPackageLog.Barcode),
            nameof(BarPackageLog.LogType),
            nameof(BarPackageLog.BarcodeEntityBatchNo),
            nameof(BarPackageLog.BarcodeEntityQty),
            nameof(BarPackageLog.MaterialEntityNumber),
            nameof(BarPackageLog.MaterialEntityName),
            nameof(BarPackageLog.CreateTime),
            nameof(BarPackageLog.CreateUserName),
            nameof(BarPackageLog.OpTranId),
        };
    }
}
