namespace Lanvirex.Core.Entity;

public class ProjUserOrg
{
    public long UserId { get; set; }
    public long OrgId { get; set; }
}
