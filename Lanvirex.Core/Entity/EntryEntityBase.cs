namespace Lanvirex.Core.Entity;

public class EntryEntityBase
{
    public long EntryId { get; set; }
    public void SetPropertyValue(string arg1, object arg2, bool arg3) => throw new NotImplementedException();
    public long Id { get; set; }
}
