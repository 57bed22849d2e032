namespace Lanvirex.Core.Entity.Plc;

public class BdPump
{
    public long WhLocId { get; set; }
    public string Number { get; set; }
    public bool IsForbid { get; set; }
    public string Name { get; set; }
    public int RepairCount { get; set; }
    public int RepairSwitchCount { get; set; }
    public bool IsRepair { get; set; }
    public DateTime? BeginRepairTime { get; set; }
}
