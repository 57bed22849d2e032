/*
 * Stores only the combined Number and Name, each nullable and up to 512 characters, with no links
 * to the individual BdAuxProp values.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 辅助属性值：一个物料的辅助属性组合，编码与名称由各类型的取值拼成
/// </summary>
[SugarTable("Bd_AuxPropValue", "辅助属性值")]
public class BdAuxPropValue : EntityTenant
{
    [SugarColumn(ColumnDescription = "编码", Length = 512, IsNullable = true)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 512, IsNullable = true)]
    public string Name { get; set; }
}
