/*
 * Grants a role one warehouse; each row holds only the role and warehouse ids.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>角色授权仓库</summary>
[SugarTable(null, "角色授权仓库")]
public class StkRoleWarehouse : EntityBaseId
{
    public long RoleId { get; set; }
    public long WarehouseId { get; set; }
}
