namespace Lanvirex.Core.Enum;

public enum BarPackageStatus
{
    已作废,
}
