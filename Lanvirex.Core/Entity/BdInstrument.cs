/*
 * Meter base data tied to an optional storage location and an optional energy medium, both through
 * navigations, plus a free-text energy point and energy unit.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 仪表
/// </summary>
[SugarTable("Bd_Instrument", "仪表")]
public class BdInstrument : BdEntityBase
{
    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }

    [SugarColumn(ColumnDescription = "能源介质Id", IsNullable = true)]
    public long? EnergyMediaId { get; set; }

    [SugarColumn(ColumnDescription = "能源介质")]
    [Navigate(NavigateType.OneToOne, nameof(EnergyMediaId))]
    public BdEnergyMedia EnergyMedia { get; set; }

    [SugarColumn(ColumnDescription = "能源点位", IsNullable = true)]
    public string EnergyPoint { get; set; }

    /// <summary>
    /// The instrument keeps its own EnergyUnit text; nothing in this class ties it to
    /// BdEnergyMedia.EnergyUnit.
    /// </summary>
    [SugarColumn(ColumnDescription = "能源单位", IsNullable = true)]
    public string EnergyUnit { get; set; }
}
