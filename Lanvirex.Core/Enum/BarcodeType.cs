/*
 * None is 0 and the rest follow in order, so BusinessOrder is 1 and Value is 16.
 */
namespace Lanvirex.Core.Enum;

/// <summary>
/// 条码类型（BarBarcode）
/// </summary>
public enum BarcodeType
{
    None = 0,
    BusinessOrder,
    发货码,
    Fg,
    K3CloudSalDeliveryNotice,
    工单条码,
    Inventory,
    Out,
    不合格品销售出库,
    Stock,
    分盘,
    分箱,
    单码,
    单据号,
    InStock,
    Qty,
    Value,
}
