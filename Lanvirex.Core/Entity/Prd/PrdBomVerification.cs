namespace Lanvirex.Core.Entity.Prd;

public class PrdBomVerification : BillEntityBase
{
    public object[] BillNo { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public bool IsVerified { get; set; }
    public bool IsCancel { get; set; }
    public long PrdMiId { get; set; }
    public long Id { get; set; }
    public string PrdMi { get; set; }
    public DateTime? CreateTime { get; set; }
}
