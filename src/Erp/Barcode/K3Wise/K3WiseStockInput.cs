/*
 * Filter fields for the warehouse place list in K3WiseStockService, matched against warehouse
 * number and name and place number and name.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// K3Wise 仓库仓位查询条件
/// </summary>
public class K3WiseStockInput : ErpPageInput
{
    public string StockNumber { get; set; }
    public string StockName { get; set; }
    public string StockLocNumber { get; set; }
    public string StockLocName { get; set; }
}
