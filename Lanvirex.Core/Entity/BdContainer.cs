namespace Lanvirex.Core.Entity;

public class BdContainer
{
    public static string Number { get; set; }
    public long Id { get; set; }
}
