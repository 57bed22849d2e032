namespace Lanvirex.Core.Entity;

public class EsBillBase
{
    public static string EsNumber { get; set; }
}
