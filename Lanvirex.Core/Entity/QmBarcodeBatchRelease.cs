namespace Lanvirex.Core.Entity;

public class QmBarcodeBatchRelease : BillEntityBase
{
    public long Id { get; set; }
    public string Memo { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public static string BillNo { get; set; }
    public static string DocumentStatus { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
}
