namespace Lanvirex.Core.Entity.Stk;

public class StkAssembledAppEntry
{
    public IEnumerable<object> SubEntries { get; set; }
}
