/*
 * Describes a tank with its type, nominal capacity and unit, location, specification, external
 * code, free-text status and limit columns, and an optional dashboard type.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 酒罐
/// </summary>
[SugarTable("Bd_Tank", "酒罐")]
public class BdTank : BdEntityBase
{
    [SugarColumn(ColumnDescription = "酒罐类型", Length = 64, IsNullable = true)]
    public string TankType { get; set; }

    /// <summary>
    /// Nullable, so an unknown capacity is stored as null rather than as 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "标准容量", IsNullable = true)]
    public decimal? StandardCapacity { get; set; }

    [SugarColumn(ColumnDescription = "单位Id", IsNullable = true)]
    public long? UnitId { get; set; }

    [SugarColumn(ColumnDescription = "单位")]
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }

    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }

    [SugarColumn(ColumnDescription = "规格", Length = 128, IsNullable = true)]
    public string Specification { get; set; }

    [SugarColumn(ColumnDescription = "外部编码", Length = 64, IsNullable = true)]
    public string ExternalCode { get; set; }

    /// <summary>
    /// Status, upper limit and lower limit are free strings of up to 64 characters rather than
    /// numbers or enums, so no numeric range or fixed set of values is enforced here.
    /// </summary>
    [SugarColumn(ColumnDescription = "状态", Length = 64, IsNullable = true)]
    public string TankStatus { get; set; }

    [SugarColumn(ColumnDescription = "上限", Length = 64, IsNullable = true)]
    public string OnStatus { get; set; }

    [SugarColumn(ColumnDescription = "下限", Length = 64, IsNullable = true)]
    public string DownStatus { get; set; }

    /// <summary>
    /// Nullable enum, so null means no dashboard type is assigned, which is distinct from the
    /// enum's zero value.
    /// </summary>
    [SugarColumn(ColumnDescription = "看板类型", IsNullable = true)]
    public OpcKanbanType? KanbanType { get; set; }
}
