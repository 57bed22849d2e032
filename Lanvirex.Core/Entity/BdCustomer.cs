/*
 * Customer base data on Bd_Customer, adding two optional NS fields of up to 64 characters each to
 * EsBdEntityBase.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 客户
/// </summary>
[SugarTable("Bd_Customer", "客户")]
public class BdCustomer : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }
}
