namespace Lanvirex.Core.Entity.Plc;

public class Plc_WhLoc_Static_Modbus
{
    public long Id { get; set; }
    public int BoundYear { get; set; }
    public string WineCapacity { get; set; }
}
