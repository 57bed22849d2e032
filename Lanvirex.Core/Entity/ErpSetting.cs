/*
 * Stores a tenant's ERP connection details: server address, account set, a default login, and
 * three spare text columns whose use the property summaries describe.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>ERP连接设置：每个租户一行</summary>
[SugarTable(null, "ERP连接设置")]
public class ErpSetting : EntityBaseId
{
    /// <summary>
    /// This is a plain long column with no unique index declared here, so the schema does not
    /// enforce one row per tenant.
    /// </summary>
    [SugarColumn(ColumnDescription = "租户Id")]
    public long TenantId { get; set; }

    [SugarColumn(ColumnDescription = "服务器地址", Length = 256, IsNullable = true)]
    public string ServerUrl { get; set; }

    [SugarColumn(ColumnDescription = "账套Id", Length = 64, IsNullable = true)]
    public string AccountId { get; set; }

    /// <summary>
    /// The user name is nullable, so a reader must handle a setting that has no default login.
    /// </summary>
    [SugarColumn(ColumnDescription = "默认用户名", Length = 64, IsNullable = true)]
    public string DefUserName { get; set; }

    /// <summary>
    /// The password is a nullable plain string of up to 128 characters, and this entity stores it
    /// without transforming it.
    /// </summary>
    [SugarColumn(ColumnDescription = "默认密码", Length = 128, IsNullable = true)]
    public string DefPassword { get; set; }

    /// <summary>K3Cloud：应用Id</summary>
    [SugarColumn(ColumnDescription = "扩展1", Length = 256, IsNullable = true)]
    public string Extra1 { get; set; }

    /// <summary>K3Cloud：应用密钥</summary>
    [SugarColumn(ColumnDescription = "扩展2", Length = 256, IsNullable = true)]
    public string Extra2 { get; set; }

    /// <summary>K3Cloud：是否公有云(true/false)</summary>
    [SugarColumn(ColumnDescription = "扩展3", Length = 256, IsNullable = true)]
    public string Extra3 { get; set; }
}
