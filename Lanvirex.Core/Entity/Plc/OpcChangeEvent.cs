using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Core.Entity.Plc;

public class OpcChangeEvent
{
    public DateTime? CreateTime { get; set; }
    public string Number { get; set; }
    public OpcDataEventType OpcDataEventType { get; set; }
    public DateTime? ChangeTime { get; set; }
}
