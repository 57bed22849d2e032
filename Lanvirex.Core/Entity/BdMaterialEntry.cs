namespace Lanvirex.Core.Entity;

public class BdMaterialEntry
{
    public long Id { get; set; }
    public long CustomerId { get; set; }
}
