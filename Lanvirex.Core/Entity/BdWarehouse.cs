/*
 * Stores warehouses with an optional NS key and NS code, each up to 64 characters; areas and
 * locations refer to a warehouse by its id.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 仓库
/// </summary>
[SugarTable("Bd_Warehouse", "仓库")]
public class BdWarehouse : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }
}
