/*
 * Filter fields shared by the sales order, delivery notice and return notice services. The date
 * range compares bill dates by day, and the customer fields match the customer's number and name.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// K3Wise 销售订单、退货通知、发货通知查询条件
/// </summary>
public class K3WiseBill81Input : ErpPageInput
{
    public string BillNo { get; set; }
    public string ItemNumber { get; set; }
    public string ItemName { get; set; }
    public DateTime? DateBegin { get; set; }
    public DateTime? DateEnd { get; set; }
    public string CustNumber { get; set; }
    public string CustName { get; set; }
    public string SourceBillNo { get; set; }
}
