namespace Lanvirex.Core.Entity;

public class StkRoleWarehouse
{
    public long RoleId { get; set; }
    public long WarehouseId { get; set; }
}
