/*
 * Grants a role one owner; each row is a role and owner id pair with no navigation to either.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>角色授权货主</summary>
[SugarTable(null, "角色授权货主")]
public class StkRoleOwner : EntityBaseId
{
    public long RoleId { get; set; }
    public long OwnerId { get; set; }
}
