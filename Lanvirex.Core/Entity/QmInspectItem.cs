namespace Lanvirex.Core.Entity;

public class QmInspectItem
{
    public static long EntryId { get; set; }
}
