namespace Lanvirex.Core.Entity;

public class ApsMiEntryRequire
{
    public long ApsMiEntryId { get; set; }
}
