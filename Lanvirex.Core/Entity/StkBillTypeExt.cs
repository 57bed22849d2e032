/*
 * Keeps per-tenant bill type settings as a JSON string of up to 4000 characters.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>单据类型扩展</summary>
[SugarTable(null, "单据类型扩展")]
public class StkBillTypeExt : EntityTenant
{
    [SugarColumn(Length = 4000, IsNullable = true)]
    public string SettingJson { get; set; }
}
