/*
 * Defines units, each marked by a UnitType and optionally linked to another row of the same table
 * as its base unit.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 单位：基本单位，或以一个基本单位为基准的单位
/// </summary>
[SugarTable("Bd_Unit", "单位")]
public class BdUnit : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "单位类型")]
    public UnitType UnitType { get; set; }

    /// <summary>
    /// Self-reference into Bd_Unit; null when the unit has no base unit.
    /// </summary>
    [SugarColumn(ColumnDescription = "基准单位Id", IsNullable = true)]
    public long? BaseUnitId { get; set; }

    [SugarColumn(ColumnDescription = "基准单位")]
    [Navigate(NavigateType.OneToOne, nameof(BaseUnitId))]
    public BdUnit BaseUnit { get; set; }
}
