namespace Lanvirex.Core.Entity;

public class BdBarcodeFuncKey
{
    public static string stkReceive { get; set; }
}
