/*
 * Grants a role one warehouse area, storing the area id together with its warehouse id as bare
 * ids.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>角色授权库区</summary>
[SugarTable(null, "角色授权库区")]
public class StkRoleWhArea : EntityBaseId
{
    public long RoleId { get; set; }
    public long WarehouseId { get; set; }
    public long WhAreaId { get; set; }
}
