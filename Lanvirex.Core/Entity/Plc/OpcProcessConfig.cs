using Lanvirex.Core.Entity;

namespace Lanvirex.Core.Entity.Plc;

public class OpcProcessConfig : BdEntityBase
{
    public string SourceTankPoint { get; set; }
    public string TargetTankPoint { get; set; }
    public string RealTimeFeedAmountPoint { get; set; }
    public string TargetTankLiquorPoint { get; set; }
    public long Id { get; set; }
    public int BatchOperationType { get; set; }
    public string Number { get; set; }
}
