namespace Lanvirex.Core.Entity;

public class ApsSlotTime
{
    public long Id { get; set; }
    public DateTime? Time { get; set; }
}
