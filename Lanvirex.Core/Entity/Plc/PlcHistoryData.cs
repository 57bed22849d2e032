namespace Lanvirex.Core.Entity.Plc;

public class PlcHistoryData
{
    public long Id { get; set; }
    public string EquipmentNumber { get; set; }
    public string PointNumber { get; set; }
    public DateTime UpdationTime { get; set; }
    public string Data { get; set; }
}
