/*
 * Stores suppliers with an optional NS key and NS code, each limited to 64 characters, on top of
 * the EsBdEntityBase fields.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 供应商
/// </summary>
[SugarTable("Bd_Supplier", "供应商")]
public class BdSupplier : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }
}
