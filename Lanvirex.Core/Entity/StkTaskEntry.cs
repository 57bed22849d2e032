namespace Lanvirex.Core.Entity;

public class StkTaskEntry : EntryEntityBase
{
    public long Id { get; set; }
    public string EntryStatus { get; set; }
}
