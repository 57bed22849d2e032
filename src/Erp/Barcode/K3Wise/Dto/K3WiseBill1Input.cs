/*
 * Paging input for purchase-in bills, adding filters on bill and source bill numbers, item number
 * and name, supplier number and name, and an optional date range.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise.Dto;

/// <summary>
/// K3Wise 外购入库单查询条件
/// </summary>
public class K3WiseBill1Input : ErpPageInput
{
    public string BillNo { get; set; }
    public string ItemNumber { get; set; }
    public string ItemName { get; set; }
    public DateTime? DateBegin { get; set; }
    public DateTime? DateEnd { get; set; }
    public string SourceBillNo { get; set; }
    public string SupplyNumber { get; set; }
    public string SupplyName { get; set; }
}
