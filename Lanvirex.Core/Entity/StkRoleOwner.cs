namespace Lanvirex.Core.Entity;

public class StkRoleOwner
{
    public long RoleId { get; set; }
    public long OwnerId { get; set; }
}
