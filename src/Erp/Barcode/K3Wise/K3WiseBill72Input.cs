/*
 * Paging input shared by receipt and return notices, filtering on bill and source bill numbers,
 * item number and name, supplier number and name, and dates.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// K3Wise 收料通知单、退料通知单查询条件
/// </summary>
public class K3WiseBill72Input : ErpPageInput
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
