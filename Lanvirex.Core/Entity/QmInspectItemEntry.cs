namespace Lanvirex.Core.Entity;

public class QmInspectItemEntry
{
    public long? EntryId { get; set; }
    public long Id { get; set; }
    public string InspectChildItem { get; set; }
}
