namespace Lanvirex.Core.Entity;

public class StkReturnLineSide : BillEntityBase
{
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public long Id { get; set; }
    public List<StkReturnLineSideEntry> Entries { get; set; }
    public DateTime CreateTime { get; set; }
}
