namespace Lanvirex.Core.Entity;

public class PrdMiSplitLog
{
    public long Id { get; set; }
    public DateTime CreateTime { get; set; }
    public decimal SplitQty { get; set; }
    public long NewPrdMiId { get; set; }
    public long? NewRouteId { get; set; }
    public long OperId { get; set; }
    public long PrdMiId { get; set; }
    public decimal Qty { get; set; }
    public long RouteId { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
}
