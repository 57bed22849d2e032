namespace Lanvirex.Core.Entity.Prd;

public class PrdBomVerificationBarcodeRecord
{
    public long PrdMiId { get; set; }
    public long BarcodeId { get; set; }
    public long Id { get; set; }
    public long BomVerificationId { get; set; }
    public long PrdBomVerificationEntryId { get; set; }
    public DateTime CreateTime { get; set; }
    public decimal Qty { get; set; }
    public long OpUserId { get; set; }
    public DateTime VerificationTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public long TenantId { get; set; }
}
