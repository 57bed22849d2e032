namespace Lanvirex.Core.Entity.Zf;

public class ZfEquipment
{
}
