/*
 * Logs one start or end signal on a feed record, with the old and new flag, the point values read
 * at that moment as JSON, and any processing error.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC下料记录状态变更日志：每个开始/结束信号一条，带当时读取的点位值与处理出错信息
/// </summary>
[SugarTable("Opc_FeedRecordStatusChangeLog", "OPC下料记录状态变更日志")]
public class OpcFeedRecordStatusChangeLog : EntityBase
{
    /// <summary>
    /// A plain id of the OpcFeedRecord, with no navigation declared.
    /// </summary>
    [SugarColumn(ColumnDescription = "下料记录Id")]
    public long RecordId { get; set; }

    [SugarColumn(ColumnDescription = "变更类型")]
    public FeedRecordStatusChangeType ChangeType { get; set; }

    [SugarColumn(ColumnDescription = "原值")]
    public bool OldValue { get; set; }

    [SugarColumn(ColumnDescription = "新值")]
    public bool NewValue { get; set; }

    [SugarColumn(ColumnDescription = "点位值", ColumnDataType = "text", IsNullable = true)]
    public string RelJson { get; set; }

    [SugarColumn(ColumnDescription = "错误", ColumnDataType = "text", IsNullable = true)]
    public string Error { get; set; }
}
