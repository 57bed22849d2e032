/*
 * Holds one third-party application's credentials, an optional bound tenant and a remark, with
 * account bindings loaded as entries.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>第三方应用接入：应用标识与密钥，明细是第三方账号与本系统用户的绑定</summary>
[SugarTable("Sys_ThirdAccess", "第三方应用接入")]
public class SysThirdAccess : EntityTenant
{
    /// <summary>
    /// The only required string column here.
    /// </summary>
    [SugarColumn(ColumnDescription = "应用标识", Length = 128)]
    public string AppKey { get; set; }

    [SugarColumn(ColumnDescription = "应用密钥", Length = 256, IsNullable = true)]
    public string AppSecret { get; set; }

    [SugarColumn(ColumnDescription = "绑定租户Id", IsNullable = true)]
    public long? BindTenantId { get; set; }

    [SugarColumn(ColumnDescription = "备注", Length = 512, IsNullable = true)]
    public string Remark { get; set; }

    /// <summary>
    /// Entries load only when a query includes this navigation.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(SysThirdAccessEntry.Id))]
    public List<SysThirdAccessEntry> Entries { get; set; }
}
