/*
 * One Gantt resource row, a production order on one production line, with the line, material and
 * order details the chart displays.
 */
namespace Lanvirex.Application;

/// <summary>甘特图资源行：一条产线上的一张制令单</summary>
public class ApsGanttResource
{
    /// <summary>"LineId|MiId"</summary>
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
    /// <summary>
    /// Delivery time is kept as text here, unlike the DateTime fields of the list outputs.
    /// </summary>
    public string DeliveryTime { get; set; }
    public string FollowLineBillNo { get; set; }
    public BdMaterialGroupPriority? MaterialGroupPriority { get; set; }
}
