/*
 * Exposes container log records as a dynamic API built on the shared base service, and supplies
 * the default filter panel and column list for its custom paged query. Both overrides ignore the
 * column metadata they receive and return fixed lists. MaterialNumber and MaterialName are named
 * by string literal, not nameof, so renaming those columns elsewhere will not be caught by the
 * compiler.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.Extensions.Logging;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using NewLife.Serialization;
using Furion.Localization;
using SqlSugar;
using Mapster;
using Lanvirex.Application.Model;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// 条码包装容器流水服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdContainerLog", Order = 100)]
public class BdContainerLogService : LanvirexBaseService<BdContainerLog>, IDynamicApiController
{
    public BdContainerLogService(IServiceProvider serviceProvider, SqlSugarRepository<BdContainerLog> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Text fields filter with Like. Log type is a select with an exact match, creation time is a
    /// date range filtered with Between, and the transaction id is matched exactly.
    /// </summary>
    protected override List<LiteSearchColumn>? GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<LiteSearchColumn>()
        {
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.ContainerNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.Barcode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.LogType), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select},
            new LiteSearchColumn{ FieldName="MaterialNumber",  Op = DataQueryOp.Like,InputCtrl = InputCtrlType.Input },
            new LiteSearchColumn{ FieldName="MaterialName", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.BatchNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.CreateUserName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input},
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.CreateTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange},
            new LiteSearchColumn{ FieldName=nameof(BdContainerLog.OpTranId), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Input},
        };
    }

    /// <summary>
    /// These are the same nine fields as the default filters, except that creation time and
    /// creation user swap places here.
    /// </summary>
    protected override List<string>? GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<string>
            {
                nameof(BdContainerLog.ContainerNumber),
                nameof(BdContainerLog.Barcode),
                nameof(BdContainerLog.LogType),
                "MaterialNumber",
                "MaterialName",
                nameof(BdContainerLog.BatchNo),
                nameof(BdContainerLog.CreateTime),
                nameof(BdContainerLog.CreateUserName),
                nameof(BdContainerLog.OpTranId)
            };
    }
}
