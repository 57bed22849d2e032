namespace Lanvirex.Core.Entity.Plc;

public class BdTank
{
    public long Id { get; set; }
    public string Number { get; set; }
}
