namespace Lanvirex.Core.Entity.Prd;

public class PrdPartsVerificationRecord : BillEntityBase
{
    public static DateTime? Date { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public long BarcodeId { get; set; }
    public long Id { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public long ProductId { get; set; }
    public long RuleId { get; set; }
    public List<PrdPartsVerificationBarcodeRecord> Entries { get; set; }
}
