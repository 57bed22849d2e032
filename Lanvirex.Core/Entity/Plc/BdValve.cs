namespace Lanvirex.Core.Entity.Plc;

public class BdValve
{
    public long TankId { get; set; }
    public string Number { get; set; }
}
