namespace Lanvirex.Core.Entity;

public class ApsWorkTime
{
    public DateTime CurDate { get; set; }
    public long Id { get; set; }
}
