using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class ApsIndexOutput
{
    public long ApsMiId { get; set; }
    public string MiBillNo { get; set; }
    public DateTime BeginDate { get; set; }
    public DateTime EndDate { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public ApsDeliveryStatus ApsDeliveryStatus { get; set; }
    public string ApsInventoryRiskStatus { get; set; }
}
