using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BdUnit : BdEntityBase
{
    public string Number { get; set; }
    public UnitType UnitType { get; set; }
    public long BaseUnitId { get; set; }
    public string EsNumber { get; set; }
    public bool IsForbid { get; set; }
    public long Id { get; set; }
    public bool EsId { get; set; }
}
