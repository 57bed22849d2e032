/*
 * Logs the start of a call made into this system: when it began, its parameters, and the target
 * service and method; the end of the call is logged separately.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>外部系统请求日志：外部调用本系统接口时的请求</summary>
[SugarTable(null, "外部系统请求日志")]
public class EsSyncRequestLog : EntityBaseId
{
    /// <summary>
    /// Links this row to the matching result row, which carries the same value.
    /// </summary>
    [SugarColumn(ColumnDescription = "关联事务Id")]
    public long RelateTranId { get; set; }

    [SugarColumn(ColumnDescription = "开始时间")]
    public DateTime BeginTime { get; set; }

    [SugarColumn(ColumnDescription = "参数", ColumnDataType = "text", IsNullable = true)]
    public string Param { get; set; }

    [SugarColumn(ColumnDescription = "服务名", Length = 128, IsNullable = true)]
    public string ServiceName { get; set; }

    [SugarColumn(ColumnDescription = "方法名", Length = 128, IsNullable = true)]
    public string MethodName { get; set; }
}
