/*
 * Defines storage areas tied to one warehouse, with an area type, a responsible person, and an NS
 * key and code.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 库区，属于一个仓库
/// </summary>
[SugarTable("Bd_WhArea", "库区")]
public class BdWhArea : EsBdEntityBase
{
    /// <summary>
    /// Non-nullable, so every area row carries a warehouse id, and the id is 0 if it was never set.
    /// </summary>
    [SugarColumn(ColumnDescription = "仓库Id")]
    public long WarehouseId { get; set; }

    [SugarColumn(ColumnDescription = "仓库")]
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }

    [SugarColumn(ColumnDescription = "库区类型", IsNullable = true)]
    public BdWhAreaType WhAreaType { get; set; }

    /// <summary>
    /// Free-text name of up to 64 characters, not a link to a user record.
    /// </summary>
    [SugarColumn(ColumnDescription = "负责人", Length = 64, IsNullable = true)]
    public string Director { get; set; }

    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }
}
