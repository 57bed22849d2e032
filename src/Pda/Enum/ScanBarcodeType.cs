namespace Lanvirex.Application.Pda.Enum;

public enum ScanBarcodeType
{
    Modify,
}
