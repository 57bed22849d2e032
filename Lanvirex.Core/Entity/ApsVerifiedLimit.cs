namespace Lanvirex.Core.Entity;

public class ApsVerifiedLimit
{
    public static string 不考虑 { get; set; }
}
