/*
 * Lookup row pairing integer temperature and concentration with volume and mass fractions. All
 * four are nullable, so a row may carry only some of them.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 酒精度对照：温度与浓度（编码、名称由服务按 温度_浓度 生成）
/// </summary>
[SugarTable("Bd_AlcoholConcentration", "酒精度对照")]
public class BdAlcoholConcentration : BdEntityBase
{
    [SugarColumn(ColumnDescription = "温度", IsNullable = true)]
    public int? Temperature { get; set; }

    [SugarColumn(ColumnDescription = "浓度", IsNullable = true)]
    public int? Concentration { get; set; }

    [SugarColumn(ColumnDescription = "体积分数", IsNullable = true)]
    public decimal? VolumeFraction { get; set; }

    [SugarColumn(ColumnDescription = "质量分数", IsNullable = true)]
    public decimal? MassFraction { get; set; }
}
