namespace Lanvirex.Core.Entity;

public class ProjPurMrapp : BillEntityBase
{
    public static long Id { get; set; }
}
