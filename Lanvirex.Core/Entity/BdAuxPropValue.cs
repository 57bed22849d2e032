namespace Lanvirex.Core.Entity;

public class BdAuxPropValue
{
    public static string Number { get; set; }
    public static string Name { get; set; }
}
