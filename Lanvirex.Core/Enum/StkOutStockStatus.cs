namespace Lanvirex.Core.Enum;

public enum StkOutStockStatus
{
    Temporary,
    PendingShip,
    Shipped,
}
