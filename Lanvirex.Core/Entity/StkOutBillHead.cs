namespace Lanvirex.Core.Entity;

public class StkOutBillHead
{
    public static string Note { get; set; }
}
