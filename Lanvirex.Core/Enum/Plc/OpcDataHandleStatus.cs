namespace Lanvirex.Core.Enum.Plc;

public enum OpcDataHandleStatus
{
    未处理,
    已处理,
    Unhandled,
}
