/*
 * Stores owners of goods with an optional NS key and NS code, each up to 64 characters, on top of
 * the EsBdEntityBase fields.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 货主
/// </summary>
[SugarTable("Bd_Owner", "货主")]
public class BdOwner : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }
}
