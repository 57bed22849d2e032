/*
 * Serves the log of parameters sent to the bill-saving interface through the query base class. The
 * overrides set the default filters and list columns, Get reads one record by Id, and Clear
 * truncates the table.
 */
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity.Pda.Erp;

namespace Lanvirex.Application;

/// <summary>
/// 保存单据接口参数服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PdaSaveBillParamLog", Order = 100)]
public class PdaSaveBillParamLogService : LanvirexBaseQueryService<PdaSaveBillParamLog>
{
    public PdaSaveBillParamLogService(IServiceProvider serviceProvider,
        SqlSugarRepository<PdaSaveBillParamLog> rep) : base(serviceProvider, rep)
    {
    }

    // <summary>
    /// 获取自定义查询默认搜索列。
    /// 注意,一经定义,会导致原有默认实现失效（默认实现会查询关联关系、使用导航类型等）,需要自行实现关联关系及其他需求
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // CreateTime is searched as a date range. Param, Result, SourceKey, TargetKey,
        // TargetBillNo and CreateUserName match partial text through Like, while TranId must equal
        // the input exactly.
        return
        [
            new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.CreateTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },

            new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.Param), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.Result), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                    new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.SourceKey), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                        new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.TargetKey), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                            new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.TargetBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                                new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.CreateUserName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },

            new LiteSearchColumn { FieldName = nameof(PdaSaveBillParamLog.TranId), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// 获取自定义查询默认表字段。
    /// 注意,一经定义,会导致原有默认实现失效,所以需要自行实现 过滤/自动匹配 关联关系的 include
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Extra1 to Extra3 and IsSuccess are shown but are not offered as default filters. All
        // names are columns of the log row, so no include is needed.
        return
        [
            #region Dto字段 以及 基本表字段
            nameof(PdaSaveBillParamLog.TranId),
            nameof(PdaSaveBillParamLog.Param),
            nameof(PdaSaveBillParamLog.IsSuccess),
            nameof(PdaSaveBillParamLog.Result),
            nameof(PdaSaveBillParamLog.SourceKey),
            nameof(PdaSaveBillParamLog.TargetKey),
            nameof(PdaSaveBillParamLog.TargetBillNo),
            nameof(PdaSaveBillParamLog.Extra1),
            nameof(PdaSaveBillParamLog.Extra2),
            nameof(PdaSaveBillParamLog.Extra3),
            nameof(PdaSaveBillParamLog.CreateTime),
            nameof(PdaSaveBillParamLog.CreateUserName),
            #endregion
        ];
    }

    /// <summary>
    /// 根据Id获取
    /// </summary>
    /// <returns></returns>
    [HttpGet("get")]
    public async Task<PdaSaveBillParamLog> Get([FromQuery] IdInput input)
    {
        // The Id condition runs in the database, so only the matching row is fetched.
        return await Rep.AsQueryable()
            .Where(u => u.Id == input.Id)
            .FirstAsync();
    }

    /// <summary>
    /// 清空表
    /// </summary>
    [HttpPost("clear")]
    public void Clear()
    {
        // Truncation takes no condition, so all logged parameters are removed at once, not only
        // older ones. The synchronous call returns nothing.
        Rep.AsSugarClient().DbMaintenance.TruncateTable<PdaSaveBillParamLog>();
    }

}
