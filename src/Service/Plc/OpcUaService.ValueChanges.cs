using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Application.Service.Plc;

/// <summary>
/// The change events of the periodic read: each read value of a BOOL or ENUM point is compared with the last one
/// kept for that point (LastBooleanValues, LastEnumValues), and every change is stored as an OpcChangeEvent.
/// </summary>
public partial class OpcUaService
{
    /// <summary>
    /// 布尔点位：变为真记“触发”，变为假记“取消”；服务启动后第一次读到真值也记“触发”。
    /// 由假变真一次即阀门或水泵开关一次，累计其开关次数。
    /// </summary>
    private async Task HandleBooleanValueChanges(List<OpcData> dataList, DateTime now)
    {
        var events = new List<OpcChangeEvent>();
        foreach (var data in dataList.Where(r => r.DataType == OpcDataType.BOOL && r.BooleanValue.HasValue))
        {
            var value = data.BooleanValue.Value;
            var known = LastBooleanValues.TryGetValue(data.Number, out var last);
            LastBooleanValues[data.Number] = value;
            if (known ? last == value : !value) continue;

            events.Add(NewChangeEvent(data.Number, value ? OpcDataEventType.触发 : OpcDataEventType.取消, now));
            if (known && value) await UpdateRepairStatus(data.Number);
        }
        if (events.Count > 0) await Rep.Change<OpcChangeEvent>().InsertRangeAsync(events);
    }

    /// <summary>
    /// 枚举点位：变为非零记“发生变化”，变回零记“恢复正常”；服务启动后第一次读到非零值也记“发生变化”。
    /// </summary>
    private async Task HandleEnumValueChanges(List<OpcData> dataList, DateTime now)
    {
        var events = new List<OpcChangeEvent>();
        foreach (var data in dataList.Where(r => r.DataType == OpcDataType.ENUM && r.IntegerValue.HasValue))
        {
            var value = data.IntegerValue.Value;
            var known = LastEnumValues.TryGetValue(data.Number, out var last);
            LastEnumValues[data.Number] = value;
            if (known ? last == value : value == 0) continue;

            events.Add(NewChangeEvent(data.Number, value != 0 ? OpcDataEventType.发生变化 : OpcDataEventType.恢复正常, now));
        }
        if (events.Count > 0) await Rep.Change<OpcChangeEvent>().InsertRangeAsync(events);
    }

    private static OpcChangeEvent NewChangeEvent(string number, OpcDataEventType type, DateTime now) =>
        new() { Number = number, OpcDataEventType = type, ChangeTime = now, CreateTime = now };
}
