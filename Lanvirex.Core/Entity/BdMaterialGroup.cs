using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BdMaterialGroup : EntityBase
{
    public object[] Number { get; set; }
    public int Pid { get; set; }
    public long Id { get; set; }
    public static string Name { get; set; }
    public static string Description { get; set; }
    public bool IsForbid { get; set; }
}
