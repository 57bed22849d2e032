namespace Lanvirex.Core.Entity;

public class BillEntityBase
{
    public static string BillNo { get; set; }
    public static string Memo { get; set; }
}
