using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>出库单状态: a new bill waits to be shipped (Temporary is the name the task handling uses for it).</summary>
public enum StkOutStockStatus
{
    [Description("待发运")]
    PendingShip,
    [Description("已发运")]
    Shipped,
    Temporary = PendingShip,
}
