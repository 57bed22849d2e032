/*
 * Holds two long ids, Id and EntryId, as one value.
 */
namespace Lanvirex.Application;

public class ComboId
{
    public long Id { get; set; }
    public long EntryId { get; set; }
}
