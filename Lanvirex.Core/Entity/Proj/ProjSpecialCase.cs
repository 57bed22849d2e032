namespace Lanvirex.Core.Entity.Proj;

public class ProjSpecialCase : BillEntityBase
{
    public IEnumerable<object> ProjSpecialCaseEntries { get; set; }
    public int SpecialCaseType { get; set; }
}
