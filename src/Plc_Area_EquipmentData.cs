namespace Lanvirex.Application;

public class Plc_Area_EquipmentData
{
    public string WhLocName { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public string AreaNumber { get; set; }
}
