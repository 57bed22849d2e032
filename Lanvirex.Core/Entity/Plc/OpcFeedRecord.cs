/*
 * Tracks one feed run from start signal to end signal: the tank config that produced it, source
 * and target tanks and liquor, start and end status, times and amounts, a batch number, and
 * whether the run finished or was entered by hand.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// OPC下料记录：一次下料（开始信号到结束信号），自动生成或人工录入
/// </summary>
[SugarTable("Opc_FeedRecord", "OPC下料记录")]
public class OpcFeedRecord : EntityBase
{
    [SugarColumn(ColumnDescription = "当前罐号点位（处理配置）Id", IsNullable = true)]
    public long? CurrentTankPointId { get; set; }

    /// <summary>
    /// Loaded only when the query includes it; otherwise it is null even when CurrentTankPointId is
    /// set.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(CurrentTankPointId))]
    public OpcProcessConfig CurrentTankPoint { get; set; }

    /// <summary>
    /// Not stored; this returns null unless CurrentTankPoint has been loaded, so list views must
    /// include that navigation.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string CurrentTankPointNumber => CurrentTankPoint?.Number;

    [SugarColumn(IsIgnore = true)]
    public string CurrentTankPointName => CurrentTankPoint?.Name;

    /// <summary>
    /// Plain text, not a link to a point setting.
    /// </summary>
    [SugarColumn(ColumnDescription = "源罐", Length = 128, IsNullable = true)]
    public string SourceTankPoint { get; set; }

    [SugarColumn(ColumnDescription = "目标罐", Length = 128, IsNullable = true)]
    public string TargetTankPoint { get; set; }

    [SugarColumn(ColumnDescription = "目标罐酒品", Length = 128, IsNullable = true)]
    public string TargetTankLiquor { get; set; }

    /// <summary>
    /// The start and end status are non-nullable bools, so a new record starts with both false.
    /// </summary>
    [SugarColumn(ColumnDescription = "下料开始状态")]
    public bool FeedStartStatus { get; set; }

    [SugarColumn(ColumnDescription = "下料开始时间", IsNullable = true)]
    public DateTime? FeedStartTime { get; set; }

    [SugarColumn(ColumnDescription = "开始下料量", IsNullable = true)]
    public decimal? StartFeedAmount { get; set; }

    [SugarColumn(ColumnDescription = "下料结束状态")]
    public bool FeedEndStatus { get; set; }

    [SugarColumn(ColumnDescription = "下料结束时间", IsNullable = true)]
    public DateTime? FeedEndTime { get; set; }

    [SugarColumn(ColumnDescription = "结束下料量", IsNullable = true)]
    public decimal? EndFeedAmount { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 256, IsNullable = true)]
    public string BatchNo { get; set; }

    /// <summary>
    /// Stored separately from FeedEndStatus, and nothing in this entity keeps the two in step.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否完成")]
    public bool IsFinished { get; set; }

    [SugarColumn(ColumnDescription = "是否人工记录")]
    public bool IsManual { get; set; }
}
