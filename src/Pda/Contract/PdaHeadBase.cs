namespace Lanvirex.Application.Pda.Contract;

public class PdaHeadBase
{
    public DateTime? Date { get; set; }
    public string? SupplierId { get; set; }
    public string SourceBillNo { get; set; }
    public object this[string key] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    public string? CustomerId { get; set; }
    public string? DepartmentId { get; set; }
    public string DepartmentNumber { get; set; }
    public string SupplierNumber { get; set; }
    public string CustomerNumber { get; set; }
    public string? SourceBillId { get; set; }
    public long WorkShopId { get; set; }
    public string Properties { get; set; }
}
