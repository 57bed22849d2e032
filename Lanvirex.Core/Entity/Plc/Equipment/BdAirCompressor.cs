namespace Lanvirex.Core.Entity.Plc.Equipment;

public class BdAirCompressor
{
}
