namespace Lanvirex.Core.Enum;

public enum StkStockCountStatus
{
}
