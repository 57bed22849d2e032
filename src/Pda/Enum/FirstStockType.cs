namespace Lanvirex.Application.Pda.Enum;

public enum FirstStockType
{
    NoStock,
    Select,
    SelectFirstStock,
    OperationBin,
    Default,
    Barcode,
    Auto,
}
