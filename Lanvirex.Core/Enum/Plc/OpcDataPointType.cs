namespace Lanvirex.Core.Enum.Plc;

public enum OpcDataPointType
{
    报警,
}
