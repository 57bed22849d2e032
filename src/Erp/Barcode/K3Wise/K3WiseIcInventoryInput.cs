/*
 * Filter fields for the on-hand inventory list in K3WiseIcInventoryService. BatchNo and the
 * warehouse fields match the inventory row's batch and warehouse.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// K3Wise 即时库存查询条件
/// </summary>
public class K3WiseIcInventoryInput : ErpPageInput
{
    public string ItemNumber { get; set; }
    public string ItemName { get; set; }
    public string ItemModel { get; set; }
    public string BatchNo { get; set; }
    public string StockNumber { get; set; }
    public string StockName { get; set; }
}
