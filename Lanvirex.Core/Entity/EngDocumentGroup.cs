using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class EngDocumentGroup : EntityBase
{
    public object[] Number { get; set; }
    public int Pid { get; set; }
    public bool IsLeaf { get; set; }
    public string Module { get; set; }
    public string NameRule { get; set; }
    public long Id { get; set; }
}
