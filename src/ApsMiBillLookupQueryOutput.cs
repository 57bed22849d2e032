/*
 * A production order offered for selection. IsApsGenerated mirrors the flag that ScheduleFull sets
 * and InternalDeleteSchedule clears.
 */
namespace Lanvirex.Application;

/// <summary>排程-制令单选择结果</summary>
public class ApsMiBillLookupQueryOutput
{
    public long Id { get; set; }
    public string BillNo { get; set; }
    public string EsBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public decimal Qty { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public bool IsApsGenerated { get; set; }
}
