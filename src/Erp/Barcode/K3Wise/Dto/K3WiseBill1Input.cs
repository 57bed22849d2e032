namespace Lanvirex.Application.Erp.Barcode.K3Wise.Dto;

public class K3WiseBill1Input
{
    public IEnumerable<object> ComboIds { get; set; }
    public string? BillNo { get; set; }
    public string? ItemNumber { get; set; }
    public string? ItemName { get; set; }
    public string DateBegin { get; set; }
    public string DateEnd { get; set; }
    public string? SourceBillNo { get; set; }
    public string? SupplyNumber { get; set; }
    public string? SupplyName { get; set; }
    public int PageSize { get; set; }
    public int Page { get; set; }
}
