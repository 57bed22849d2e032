/*
 * Records one change of an OPC point: the point's code, the kind of event that happened, and when
 * it happened.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC点位变动事件：布尔点位的触发/取消，枚举点位的发生变化/恢复正常
/// </summary>
[SugarTable("Opc_ChangeEvent", "OPC点位变动事件")]
public class OpcChangeEvent : EntityBase
{
    [SugarColumn(ColumnDescription = "点位编码", Length = 256)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "事件类型")]
    public OpcDataEventType OpcDataEventType { get; set; }

    /// <summary>
    /// Nullable, so an event can be stored without a time.
    /// </summary>
    [SugarColumn(ColumnDescription = "变动时间", IsNullable = true)]
    public DateTime? ChangeTime { get; set; }
}
