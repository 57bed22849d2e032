namespace Lanvirex.Core.Entity.Plc;

public class OpcPoint
{
}
