using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Core.Entity;

public class BdConverMapping : BdEntityBase
{
    public string Number { get; set; }
    public string? Name { get; set; }
    public int MonthDay { get; set; }
    public ConverType ConverType { get; set; }
}
