/*
 * Supplies the list defaults for push log records to the CRUD base class: the search filters
 * offered and the columns shown. Both overrides return fixed lists and do not read the column info
 * they receive.
 */
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 基础资料管理-推送日志服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "EsSyncPushLog", Order = 100)]
public class EsSyncPushLogService : LanvirexBaseService<EsSyncPushLog>
{
    public EsSyncPushLogService(IServiceProvider serviceProvider,
        SqlSugarRepository<EsSyncPushLog> rep) : base(serviceProvider, rep)
    {
    }

    // <summary>
    /// 获取自定义查询默认搜索列。
    /// 注意,一经定义,会导致原有默认实现失效（默认实现会查询关联关系、使用导航类型等）,需要自行实现关联关系及其他需求
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // All four filters take partial text through Like, so a search on EsType or BillNo matches
        // any record that contains the typed value.
        return
        [
            new LiteSearchColumn { FieldName = nameof(EsSyncPushLog.Number), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new LiteSearchColumn { FieldName = nameof(EsSyncPushLog.EsType), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                    new LiteSearchColumn { FieldName = nameof(EsSyncPushLog.BillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                        new LiteSearchColumn { FieldName = nameof(EsSyncPushLog.TargetBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// 获取自定义查询默认表字段。
    /// 注意,一经定义,会导致原有默认实现失效,所以需要自行实现 过滤/自动匹配 关联关系的 include
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // BizKey, Message, IsSuccess, Param and Result are shown but are not searchable by
        // default. Every name belongs to the log row itself, so nothing related has to be
        // included.
        return
        [
            #region Dto字段 以及 基本表字段
            nameof(EsSyncPushLog.Number),
            nameof(EsSyncPushLog.EsType),
            nameof(EsSyncPushLog.BizKey),
            nameof(EsSyncPushLog.BillNo),
            nameof(EsSyncPushLog.Message),
            nameof(EsSyncPushLog.IsSuccess),
            nameof(EsSyncPushLog.TargetBillNo),
            nameof(EsSyncPushLog.TargetBillId),
            nameof(EsSyncPushLog.Param),
            nameof(EsSyncPushLog.Result),
            nameof(EsSyncPushLog.CreateTime),
            nameof(EsSyncPushLog.CreateUserName),
            #endregion
        ];
    }
}
