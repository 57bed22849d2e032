namespace Lanvirex.Core.Entity;

public class StkReceive : BillEntityBase
{
    public long Id { get; set; }
    public dynamic EsId { get; set; }
    public string DocumentStatus { get; set; }
    public string BillType { get; set; }
    public int? WarehouseId { get; set; }
    public long CustomerId { get; set; }
    public long DepartmentId { get; set; }
    public long SupplierId { get; set; }
    public dynamic Date { get; set; }
    public dynamic EsBillNo { get; set; }
    public int SalOrderNo { get; set; }
}
