namespace Lanvirex.Core.Entity;

public class EngRoute : BdEntityBase
{
    public long Id { get; set; }
    public IEnumerable<object> Entries { get; set; }
}
