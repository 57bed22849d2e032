/*
 * Four point-change event kinds with fixed values 0 to 3, paired by point type.
 */
namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 点位变动事件类型：布尔点位变为真/假（触发/取消），枚举点位变为非零/零（发生变化/恢复正常）
/// </summary>
public enum OpcDataEventType
{
    触发 = 0,
    取消 = 1,
    发生变化 = 2,
    恢复正常 = 3,
}
