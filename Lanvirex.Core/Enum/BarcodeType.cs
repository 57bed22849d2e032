namespace Lanvirex.Core.Enum;

public enum BarcodeType
{
    BusinessOrder,
    发货码,
    Fg,
    None,
    K3CloudSalDeliveryNotice,
    工单条码,
    Inventory,
    Out,
    不合格品销售出库,
    Stock,
    分盘,
    分箱,
    单码,
    InStock,
    Qty,
    Value,
}
