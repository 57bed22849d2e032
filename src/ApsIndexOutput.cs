/*
 * One row of the schedule list: a production order with its schedule bill's quantity, status, date
 * range, delivery and kitting risk.
 */
namespace Lanvirex.Application;

/// <summary>排程列表行：制令单与其排程区间、交期和齐套风险</summary>
public class ApsIndexOutput
{
    public long MiId { get; set; }
    /// <summary>
    /// Null when the order has no schedule bill; ApsMiQueryView takes the id only when the joined
    /// bill belongs to this order.
    /// </summary>
    public long? ApsMiId { get; set; }
    public string MiBillNo { get; set; }
    public string EsBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public decimal Qty { get; set; }
    public int? ScheduleQty { get; set; }
    public ApsMiStatus? Status { get; set; }
    public string FollowLineBillNo { get; set; }
    public BdMaterialGroupPriority? MaterialGroupPriority { get; set; }
    public DateTime? BeginDate { get; set; }
    public DateTime? EndDate { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public ApsDeliveryStatus? ApsDeliveryStatus { get; set; }
    public ApsInventoryRiskStatus? ApsInventoryRiskStatus { get; set; }
}
