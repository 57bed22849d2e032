namespace Lanvirex.Core.Entity;

public class StkRoleWhArea
{
    public long RoleId { get; set; }
    public long WarehouseId { get; set; }
    public long WhAreaId { get; set; }
}
