namespace Lanvirex.Core.Entity.Stk;

public class StkAssembledApp
{
    public string BillType { get; set; }
    public long? Id { get; set; }
    public int WarehouseId { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public string AffairType { get; set; }
    public string BillNo { get; set; }
}
