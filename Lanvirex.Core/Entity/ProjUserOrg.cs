/*
 * Stores one user-to-organization pairing per row, so a user with access to several organizations
 * has several rows.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 用户可访问的组织（BdOrganization）
/// </summary>
[SugarTable("Proj_UserOrg", "用户组织")]
public class ProjUserOrg : EntityTenant
{
    [SugarColumn(ColumnDescription = "用户Id")]
    public long UserId { get; set; }

    [SugarColumn(ColumnDescription = "组织Id")]
    public long OrgId { get; set; }
}
