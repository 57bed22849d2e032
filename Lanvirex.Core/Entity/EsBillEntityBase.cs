namespace Lanvirex.Core.Entity;

public class EsBillEntityBase
{
    public static string EsBillNo { get; set; }
    public static string BillNo { get; set; }
}
