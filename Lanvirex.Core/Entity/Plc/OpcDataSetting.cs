using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Core.Entity.Plc;

public class OpcDataSetting : BdEntityBase
{
    public DataPointType DataPointType { get; set; }
    public string Number { get; set; }
    public long EquipmentId { get; set; }
    public bool IsForbid { get; set; }
    public string DataType { get; set; }
    public List<object> Equipment { get; set; }
}
