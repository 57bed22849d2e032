/*
 * Defines one classification row with a code and name, a material group, a price floor held in
 * Value, and a stock-in ratio bounded by a start and end time.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 物料类型明细: 物料分组、价格下限、纳存数占比（百分数）与其统计时间段
/// </summary>
[SugarTable("Proj_MaterialTypeDetail", "物料类型明细")]
public class ProjMaterialTypeDetail : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "编码", Length = 64, IsNullable = true)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 128, IsNullable = true)]
    public string Name { get; set; }

    /// <summary>
    /// A percentage, so 15 means 15 percent, not 0.15.
    /// </summary>
    [SugarColumn(ColumnDescription = "纳存数占比(%)", IsNullable = true)]
    public decimal? StockLogRatio { get; set; }

    [SugarColumn(ColumnDescription = "纳存统计开始时间", IsNullable = true)]
    public DateTime? StockLogStartTime { get; set; }

    [SugarColumn(ColumnDescription = "纳存统计结束时间", IsNullable = true)]
    public DateTime? StockLogEndTime { get; set; }

    [SugarColumn(ColumnDescription = "物料分组Id", IsNullable = true)]
    public long? MaterialGroupId { get; set; }

    /// <summary>
    /// Nullable, so a row may set no price floor.
    /// </summary>
    [SugarColumn(ColumnDescription = "价格下限", IsNullable = true)]
    public decimal? Value { get; set; }
}
