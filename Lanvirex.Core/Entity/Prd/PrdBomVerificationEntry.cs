namespace Lanvirex.Core.Entity.Prd;

public class PrdBomVerificationEntry
{
    public long EntryId { get; set; }
    public bool IsVerified { get; set; }
    public long Id { get; set; }
    public long MaterialId { get; set; }
    public decimal OrderQty { get; set; }
    public decimal Qty { get; set; }
    public decimal PerQty { get; set; }
    public string Status { get; set; }
    public int? ValidateQty { get; set; }
}
