/*
 * Energy medium base data with a free-text energy unit and an optional coefficient for converting
 * to standard coal.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 能源介质
/// </summary>
[SugarTable("Bd_EnergyMedia", "能源介质")]
public class BdEnergyMedia : BdEntityBase
{
    [SugarColumn(ColumnDescription = "能源单位", IsNullable = true)]
    public string EnergyUnit { get; set; }

    [SugarColumn(ColumnDescription = "折标煤系数", IsNullable = true)]
    public decimal? StandardCoalCoefficient { get; set; }
}
