namespace Lanvirex.Core.Entity.Plc;

public class BdTankInventory
{
    public bool IsDeleted { get; set; }
    public string TankNumber { get; set; }
    public string TankName { get; set; }
    public string WhLocNumber { get; set; }
    public string WhLocName { get; set; }
    public decimal HighLevelAlertValue { get; set; }
    public decimal HighHighLevelAlertValue { get; set; }
}
