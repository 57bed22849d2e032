namespace Lanvirex.Core.Entity;

public class ApsLineDateFreeze : BdEntityBase
{
    public long LineId { get; set; }
    public bool IsForbid { get; set; }
    public int Date { get; set; }
}
