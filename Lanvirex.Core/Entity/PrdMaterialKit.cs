using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class PrdMaterialKit : EntityBase
{
    public string MiBillNo { get; set; }
    public bool IsComplete { get; set; }
}
