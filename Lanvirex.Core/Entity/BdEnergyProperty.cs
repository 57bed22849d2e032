/*
 * Stores a property name and an optional unit price for an energy medium, reached through the
 * nullable EnergyMediaId navigation, together with an optional begin time and end time.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 能源属性
/// </summary>
[SugarTable("Bd_EnergyProperty", "能源属性")]
public class BdEnergyProperty : BdEntityBase
{
    [SugarColumn(ColumnDescription = "能源介质Id", IsNullable = true)]
    public long? EnergyMediaId { get; set; }

    [SugarColumn(ColumnDescription = "能源介质")]
    [Navigate(NavigateType.OneToOne, nameof(EnergyMediaId))]
    public BdEnergyMedia EnergyMedia { get; set; }

    /// <summary>
    /// Both ends are nullable, so a row may have only a start, only an end, or neither.
    /// </summary>
    [SugarColumn(ColumnDescription = "开始时间", IsNullable = true)]
    public DateTime? BeginTime { get; set; }

    [SugarColumn(ColumnDescription = "结束时间", IsNullable = true)]
    public DateTime? EndTime { get; set; }

    [SugarColumn(ColumnDescription = "介质单价", IsNullable = true)]
    public decimal? MediaPrice { get; set; }

    [SugarColumn(ColumnDescription = "属性名称", IsNullable = true)]
    public string PropertyName { get; set; }
}
