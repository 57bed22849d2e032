namespace Lanvirex.Application;

public class ApsInventoryRiskCompleteInfo
{
    public bool IsComplete { get; set; }
    public string MiBillNo { get; set; }
}
