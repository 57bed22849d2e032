namespace Lanvirex.Application;

public class ApsGanttResource
{
    public string Id { get; set; }
    public long LineId { get; set; }
    public string LineNumber { get; set; }
    public string LineName { get; set; }
    public long MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public decimal Qty { get; set; }
    public long MiId { get; set; }
    public string MiBillNo { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public string FollowLineBillNo { get; set; }
    public string MaterialGroupPriority { get; set; }
}
