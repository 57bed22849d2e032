namespace Lanvirex.Core.Enum.Plc;

public enum OpcDataEventType
{
    触发,
    取消,
    发生变化,
    恢复正常,
}
