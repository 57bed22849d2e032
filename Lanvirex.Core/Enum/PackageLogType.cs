namespace Lanvirex.Core.Enum;

public enum PackageLogType
{
    Barcode,
    Create,
}
