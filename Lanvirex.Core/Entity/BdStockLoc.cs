/*
 * Stores an external-system stock location that may point to a BdStock through the nullable
 * StockId, which is loaded as Stock on request.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 外部系统仓位
/// </summary>
[SugarTable("Bd_StockLoc", "外部系统仓位")]
public class BdStockLoc : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "仓库Id", IsNullable = true)]
    public long? StockId { get; set; }

    [SugarColumn(ColumnDescription = "仓库")]
    [Navigate(NavigateType.OneToOne, nameof(StockId))]
    public BdStock Stock { get; set; }
}
