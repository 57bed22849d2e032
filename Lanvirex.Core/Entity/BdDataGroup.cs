using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BdDataGroup : EntityBase
{
    public object[] Number { get; set; }
    public int Pid { get; set; }
    public long Id { get; set; }
    public string GroupKey { get; set; }
}
