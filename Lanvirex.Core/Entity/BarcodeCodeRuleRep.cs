namespace Lanvirex.Core.Entity;

public class BarcodeCodeRuleRep
{
    public static string Context { get; set; }
}
