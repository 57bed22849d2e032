/*
 * Describes a pump with its type and model, an external code, an optional storage location, and
 * the switch counters and flag used for maintenance.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 泵：开关次数达到维修开关次数时提醒维护
/// </summary>
[SugarTable("Bd_Pump", "泵")]
public class BdPump : BdEntityBase
{
    [SugarColumn(ColumnDescription = "泵类型", Length = 64, IsNullable = true)]
    public string PumpType { get; set; }

    [SugarColumn(ColumnDescription = "规格型号", Length = 128, IsNullable = true)]
    public string Specification { get; set; }

    [SugarColumn(ColumnDescription = "外部编码", Length = 64, IsNullable = true)]
    public string EsCode { get; set; }

    /// <summary>
    /// Nullable, so a pump may have no location; WhLoc is loaded through this key only when the
    /// query includes the navigation.
    /// </summary>
    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }

    /// <summary>
    /// Both counters are non-nullable ints, so a pump inserted without values stores 0 switches and
    /// a threshold of 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "开关次数")]
    public int RepairCount { get; set; }

    [SugarColumn(ColumnDescription = "维修开关次数")]
    public int RepairSwitchCount { get; set; }

    /// <summary>
    /// IsRepair and BeginRepairTime are separate columns and nothing in this class keeps them in
    /// step, so whoever sets one should set the other.
    /// </summary>
    [SugarColumn(ColumnDescription = "需维护")]
    public bool IsRepair { get; set; }

    [SugarColumn(ColumnDescription = "维护提醒时间", IsNullable = true)]
    public DateTime? BeginRepairTime { get; set; }
}
