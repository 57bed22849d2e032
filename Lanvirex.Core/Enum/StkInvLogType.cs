/*
 * Inventory log kinds numbered 0 to 19 in declaration order, each with a Chinese Description
 * naming the movement. Most come in out/in pairs, such as TransferOut (13) and TransferIn (14).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>库存日志类型</summary>
public enum StkInvLogType
{
    [Description("移入")]
    MoveIn,
    [Description("移出")]
    MoveOut,
    [Description("出库")]
    WarehouseOut,
    [Description("出库预入")]
    PreInOut,
    [Description("发运")]
    FinishedShip,
    [Description("货主转换转入")]
    InOwnerTransfer,
    [Description("货主转换转出")]
    OutOwnerTransfer,
    [Description("组装单组装入库")]
    ZzdzzRk,
    [Description("组装单组装出库")]
    ZzdzzCk,
    [Description("组装单拆卸入库")]
    ZzdczRk,
    [Description("组装单拆卸出库")]
    ZzdczCk,
    /// <summary>
    /// The batch adjustment pair takes values 11 (transfer out) and 12 (transfer in).
    /// </summary>
    [Description("批次调整转出")]
    批次调整单_旧的_不足部分入库,
    [Description("批次调整转入")]
    批次调整单_新的_剩余部分出库,
    [Description("调拨转出")]
    TransferOut,
    [Description("调拨转入")]
    TransferIn,
    [Description("库存调整增加")]
    AdjustIn,
    [Description("库存调整减少")]
    AdjustOut,
    [Description("盘盈")]
    StockCountGain,
    [Description("盘亏")]
    StockCountLoss,
    [Description("退线边")]
    ReturnLineSide,
}
