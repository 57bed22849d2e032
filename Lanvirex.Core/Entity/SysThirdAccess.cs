using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class SysThirdAccess : EntityBase
{
    public object[] AppKey { get; set; }
    public long Id { get; set; }
    public List<object> Entries { get; set; }
}
