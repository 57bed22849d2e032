namespace Lanvirex.Core.Entity;

public class ProjMaterialType : BillEntityBase
{
    public List<object> MaterialEntries { get; set; }
    public long Id { get; set; }
}
