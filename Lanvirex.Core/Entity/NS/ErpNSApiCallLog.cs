/*
 * Logs one call to the NS script interface: the action, request body, raw reply, script and
 * deployment ids, and timing.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.NS;

/// <summary>NS 接口调用日志：每次脚本调用的请求与原始应答</summary>
[SugarTable(null, "NS接口调用日志")]
public class ErpNSApiCallLog : EntityBaseId
{
    /// <summary>
    /// Groups calls under one transaction id; nothing here makes this value unique.
    /// </summary>
    [SugarColumn(ColumnDescription = "关联事务Id")]
    public long RelateTranId { get; set; }

    [SugarColumn(ColumnDescription = "开始时间")]
    public DateTime BeginTime { get; set; }

    [SugarColumn(ColumnDescription = "结束时间")]
    public DateTime EndTime { get; set; }

    /// <summary>
    /// Holds the elapsed milliseconds between BeginTime and EndTime, so a call lasting 1.5 seconds
    /// stores 1500.
    /// </summary>
    [SugarColumn(ColumnDescription = "耗时(毫秒)")]
    public long UseTime { get; set; }

    [SugarColumn(ColumnDescription = "动作", Length = 256, IsNullable = true)]
    public string ActionName { get; set; }

    [SugarColumn(ColumnDescription = "请求内容", ColumnDataType = "text", IsNullable = true)]
    public string Content { get; set; }

    [SugarColumn(ColumnDescription = "应答", ColumnDataType = "text", IsNullable = true)]
    public string Result { get; set; }

    [SugarColumn(ColumnDescription = "脚本Id", Length = 128, IsNullable = true)]
    public string ScriptId { get; set; }

    /// <summary>
    /// Nullable and limited to 64 characters, narrower than ScriptId.
    /// </summary>
    [SugarColumn(ColumnDescription = "部署Id", Length = 64, IsNullable = true)]
    public string DeployId { get; set; }
}
