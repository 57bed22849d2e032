using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Core.Entity.Plc;

public class PlcPoints
{
    public string AreaNumber { get; set; }
    public DataPointType DataType { get; set; }
    public string Number { get; set; }
}
