namespace Lanvirex.Application;

public class OpcEquipmentChangeOutput
{
}
