namespace Lanvirex.Core.Entity;

public class ApsSlotTimeRecord
{
    public long ApsSlotTimeId { get; set; }
    public string ApsMiOrgIdA { get; set; }
    public string ApsMiOrgIdB { get; set; }
}
