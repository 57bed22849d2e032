namespace Lanvirex.Core.Enum.Plc;

public enum OpcBusinessType
{
    GouDiaoIn,
    GouDiaoOut,
    PackageIn,
    PackageOut,
}
