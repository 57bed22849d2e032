using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BdWhArea : BdEntityBase
{
    public long Id { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public long WarehouseId { get; set; }
    public string EsNumber { get; set; }
    public bool IsForbid { get; set; }
    public string NsNumber { get; set; }
    public string NsId { get; set; }
    public long EsId { get; set; }
    public BdWhAreaType WhAreaType { get; set; }
}
