/*
 * Maps one tenant-scoped row linking a bill to the user recorded as its ingredient preparer, with
 * the user name copied as nullable text of up to 64 characters.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Proj;

/// <summary>
/// 配料人: 第一个打开任务单据的用户
/// </summary>
[SugarTable("Proj_Ingredient", "配料人")]
public class ProjIngredient : EntityTenant
{
    [SugarColumn(ColumnDescription = "单据Id")]
    public long BillId { get; set; }

    [SugarColumn(ColumnDescription = "用户Id")]
    public long UserId { get; set; }

    [SugarColumn(ColumnDescription = "用户名", Length = 64, IsNullable = true)]
    public string UserName { get; set; }
}
