using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BdAuxPropType : BdEntityBase
{
    public bool IsForbid { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public BdAuxPropTypeInputType InputType { get; set; }
    public string Description { get; set; }
    public long Id { get; set; }
}
