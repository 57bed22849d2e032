/*
 * Describes one feeding setup as base data: the OPC points that give the start and end signals,
 * the points read during a feed for source tank, target tank, live feed amount and target tank
 * liquor, and how batch numbers are made.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC点位处理配置（下料）：开始/结束信号点位，下料时读取的源罐、目标罐、实时下料量与目标罐酒品点位，以及批号生成方式
/// </summary>
[SugarTable("Opc_ProcessConfig", "OPC点位处理配置")]
public class OpcProcessConfig : BdEntityBase
{
    /// <summary>
    /// Every point id is nullable, so a config can leave any point unset, and the matching
    /// navigation is then null.
    /// </summary>
    [SugarColumn(ColumnDescription = "下料开始点位Id", IsNullable = true)]
    public long? StartFeedPointId { get; set; }

    /// <summary>
    /// Each navigation loads only when the query includes it and resolves to an OpcDataSetting by
    /// id.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(StartFeedPointId))]
    public OpcDataSetting StartFeedPoint { get; set; }

    [SugarColumn(ColumnDescription = "下料结束点位Id", IsNullable = true)]
    public long? EndFeedPointId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(EndFeedPointId))]
    public OpcDataSetting EndFeedPoint { get; set; }

    [SugarColumn(ColumnDescription = "源罐点位Id", IsNullable = true)]
    public long? SourceTankPointId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(SourceTankPointId))]
    public OpcDataSetting SourceTankPoint { get; set; }

    [SugarColumn(ColumnDescription = "目标罐点位Id", IsNullable = true)]
    public long? TargetTankPointId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(TargetTankPointId))]
    public OpcDataSetting TargetTankPoint { get; set; }

    [SugarColumn(ColumnDescription = "实时下料量点位Id", IsNullable = true)]
    public long? RealTimeFeedAmountPointId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(RealTimeFeedAmountPointId))]
    public OpcDataSetting RealTimeFeedAmountPoint { get; set; }

    [SugarColumn(ColumnDescription = "目标罐酒品点位Id", IsNullable = true)]
    public long? TargetTankLiquorPointId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(TargetTankLiquorPointId))]
    public OpcDataSetting TargetTankLiquorPoint { get; set; }

    /// <summary>
    /// A non-nullable enum, so an unset value is the enum's default (0).
    /// </summary>
    [SugarColumn(ColumnDescription = "批号生成方式")]
    public BatchOperationType BatchOperationType { get; set; }
}
