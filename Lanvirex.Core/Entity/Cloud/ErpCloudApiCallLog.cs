/*
 * Records one cloud ERP interface call per row: the client, account set and login user, start and
 * end times, elapsed milliseconds, action name, and the request and result.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Cloud;

/// <summary>ERP云接口调用日志：金蝶云星空每次接口调用的请求与应答</summary>
[SugarTable(null, "ERP云接口调用日志")]
public class ErpCloudApiCallLog : EntityBaseId
{
    [SugarColumn(ColumnDescription = "客户端Id", Length = 64, IsNullable = true)]
    public string ClientId { get; set; }

    /// <summary>
    /// Nullable, so a call made outside any related transaction leaves this column empty.
    /// </summary>
    [SugarColumn(ColumnDescription = "关联事务Id", IsNullable = true)]
    public long? RelateTranId { get; set; }

    [SugarColumn(ColumnDescription = "账套", Length = 64, IsNullable = true)]
    public string AccountNumber { get; set; }

    [SugarColumn(ColumnDescription = "金蝶登录用户", Length = 64, IsNullable = true)]
    public string K3LoginUser { get; set; }

    /// <summary>
    /// BeginTime, EndTime and UseTime are stored separately; UseTime is an int of milliseconds, so
    /// the longest duration it can hold is 2,147,483,647 ms, about 24.8 days.
    /// </summary>
    [SugarColumn(ColumnDescription = "开始时间")]
    public DateTime BeginTime { get; set; }

    [SugarColumn(ColumnDescription = "结束时间")]
    public DateTime EndTime { get; set; }

    [SugarColumn(ColumnDescription = "耗时(毫秒)")]
    public int UseTime { get; set; }

    [SugarColumn(ColumnDescription = "操作名称", Length = 64, IsNullable = true)]
    public string ActionName { get; set; }

    /// <summary>
    /// Request and result use a text column, so large payloads are not cut to a fixed length.
    /// </summary>
    [SugarColumn(ColumnDescription = "请求内容", ColumnDataType = "text", IsNullable = true)]
    public string Content { get; set; }

    [SugarColumn(ColumnDescription = "执行结果", ColumnDataType = "text", IsNullable = true)]
    public string Result { get; set; }
}
