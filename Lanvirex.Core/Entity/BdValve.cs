/*
 * Describes a valve with its type, specification, external code, an optional owning tank, and the
 * switch counters and flag used for maintenance.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 阀门：属于一个酒罐；开关次数达到维修开关次数时提醒维护
/// </summary>
[SugarTable("Bd_Valve", "阀门")]
public class BdValve : BdEntityBase
{
    [SugarColumn(ColumnDescription = "阀门类型", Length = 64, IsNullable = true)]
    public string ValveType { get; set; }

    [SugarColumn(ColumnDescription = "规格", Length = 128, IsNullable = true)]
    public string Specification { get; set; }

    [SugarColumn(ColumnDescription = "外部编码", Length = 64, IsNullable = true)]
    public string EsCode { get; set; }

    /// <summary>
    /// Nullable link to BdTank; Tank is filled only when the query includes the navigation.
    /// </summary>
    [SugarColumn(ColumnDescription = "酒罐Id", IsNullable = true)]
    public long? TankId { get; set; }

    [SugarColumn(ColumnDescription = "酒罐")]
    [Navigate(NavigateType.OneToOne, nameof(TankId))]
    public BdTank Tank { get; set; }

    /// <summary>
    /// Both counters are ints defaulting to 0, so a new valve starts with no recorded switches and
    /// a threshold of 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "开关次数")]
    public int RepairCount { get; set; }

    [SugarColumn(ColumnDescription = "维修开关次数")]
    public int RepairSwitchCount { get; set; }

    /// <summary>
    /// IsRepair and BeginRepairTime are separate columns with no coupling in this class, so writers
    /// have to set them together.
    /// </summary>
    [SugarColumn(ColumnDescription = "需维护")]
    public bool IsRepair { get; set; }

    [SugarColumn(ColumnDescription = "维护提醒时间", IsNullable = true)]
    public DateTime? BeginRepairTime { get; set; }
}
