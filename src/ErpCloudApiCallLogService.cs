/*
 * Serves the ERP cloud API call log table through the query base class. The two overrides supply
 * the default search filters and list columns that the base uses, Get reads one record by Id, and
 * Clear empties the table. The service keeps no state of its own, and every call goes through Rep.
 */
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity.Cloud;

namespace Lanvirex.Application;

/// <summary>
/// erp云接口调用日志服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ErpCloudApiCallLog", Order = 100)]
public class ErpCloudApiCallLogService : LanvirexBaseQueryService<ErpCloudApiCallLog>
{
    public ErpCloudApiCallLogService(IServiceProvider serviceProvider,
        SqlSugarRepository<ErpCloudApiCallLog> rep) : base(serviceProvider, rep)
    {
    }

    // <summary>
    /// 获取自定义查询默认搜索列。
    /// 注意,一经定义,会导致原有默认实现失效（默认实现会查询关联关系、使用导航类型等）,需要自行实现关联关系及其他需求
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Times are searched as a range with Between, so a BeginTime filter from 08:00 to 09:00
        // matches calls that started in that hour. Content, Result and ActionName match on partial
        // text through Like. RelateTranId must equal the input exactly.
        return
        [
            new LiteSearchColumn { FieldName = nameof(ErpCloudApiCallLog.BeginTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
                new LiteSearchColumn { FieldName = nameof(ErpCloudApiCallLog.EndTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },

            new LiteSearchColumn { FieldName = nameof(ErpCloudApiCallLog.Content), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new LiteSearchColumn { FieldName = nameof(ErpCloudApiCallLog.Result), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                    new LiteSearchColumn { FieldName = nameof(ErpCloudApiCallLog.ActionName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },

            new LiteSearchColumn { FieldName = nameof(ErpCloudApiCallLog.RelateTranId), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Input },
        ];
    }

    /// <summary>
    /// 获取自定义查询默认表字段。
    /// 注意,一经定义,会导致原有默认实现失效,所以需要自行实现 过滤/自动匹配 关联关系的 include
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Only columns of the log row itself are listed, so no related table has to be joined to
        // build the list.
        return
        [
            #region  Dto字段 以及 基本表字段
            nameof(ErpCloudApiCallLog.AccountNumber),
                nameof(ErpCloudApiCallLog.K3LoginUser),

            nameof(ErpCloudApiCallLog.RelateTranId),
            nameof(ErpCloudApiCallLog.BeginTime),
            nameof(ErpCloudApiCallLog.EndTime),
            nameof(ErpCloudApiCallLog.UseTime),
            nameof(ErpCloudApiCallLog.ActionName),
            nameof(ErpCloudApiCallLog.Content),
            nameof(ErpCloudApiCallLog.Result),
            #endregion


        ];
    }

    /// <summary>
    /// 根据Id获取erp云接口调用日志
    /// </summary>
    /// <returns></returns>
    [HttpGet("get")]
    public async Task<ErpCloudApiCallLog> Get([FromQuery] IdInput input)
    {
        // The Id condition is part of the SQL query, so only the matching row is read instead of
        // the whole table.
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
        // TRUNCATE takes no condition, so every row is removed in one statement and the removal
        // cannot be limited to a range. The call runs synchronously and returns nothing to the
        // caller.
        Rep.AsSugarClient().DbMaintenance.TruncateTable<ErpCloudApiCallLog>();
    }

}
