/*
 * Logs the end of an incoming call (finish time, result text and success), joined to its request
 * row by RelateTranId.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>外部系统请求结果日志：按 RelateTranId 对应请求日志</summary>
[SugarTable(null, "外部系统请求结果日志")]
public class EsSyncRequestResLog : EntityBaseId
{
    [SugarColumn(ColumnDescription = "关联事务Id")]
    public long RelateTranId { get; set; }

    /// <summary>
    /// Subtract the request row's BeginTime from this to get the call's duration.
    /// </summary>
    [SugarColumn(ColumnDescription = "结束时间")]
    public DateTime EndTime { get; set; }

    [SugarColumn(ColumnDescription = "结果", ColumnDataType = "text", IsNullable = true)]
    public string Result { get; set; }

    [SugarColumn(ColumnDescription = "是否成功")]
    public bool IsSuccess { get; set; }
}
