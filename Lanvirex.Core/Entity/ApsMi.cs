namespace Lanvirex.Core.Entity;

public class ApsMi
{
    public IEnumerable<object> Entries { get; set; }
    public long MiId { get; set; }
    public long Id { get; set; }
    public int ScheduleQty { get; set; }
    public string MiBillNo { get; set; }
    public string Mi { get; set; }
    public long MaterialId { get; set; }
    public string Material { get; set; }
    public string Status { get; set; }
    public decimal MiQty { get; set; }
}
