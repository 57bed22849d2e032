namespace Lanvirex.Core.Entity;

public class EsBdEntityBase
{
    public static long EsId { get; set; }
    public static string EsNumber { get; set; }
}
