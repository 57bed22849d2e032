namespace Lanvirex.Core.Entity.Prd;

public class PrdPartsVerificationRule : BillEntityBase
{
    public long ProductId { get; set; }
    public string BillNo { get; set; }
    public List<object> Entries { get; set; }
    public long Id { get; set; }
    public DateTime? CreateTime { get; set; }
    public string Product { get; set; }
}
