/*
 * Describes a mould or cutter with its specification, status, department, lifespan and usage,
 * purchase data, storage place, order number, and the operation it serves.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具/刀具</summary>
[SugarTable(null, "模具刀具")]
public class EngCutter : BdEntityBase
{
    public string Specification { get; set; }
    public EngCutterStatus CutterStatus { get; set; }
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    /// <summary>寿命</summary>
    public decimal Lifespan { get; set; }
    /// <summary>
    /// The unit of Lifespan as free text; with a Lifespan of 1000 and a LifespanUse of 250, 750
    /// remain in that unit.
    /// </summary>
    public string LifespanUnit { get; set; }
    /// <summary>已使用寿命</summary>
    public decimal LifespanUse { get; set; }
    public decimal PurchaseValue { get; set; }
    public DateTime? PurchaseDate { get; set; }
    /// <summary>
    /// Area and location ids are stored independently, and nothing here requires the location to
    /// belong to the area.
    /// </summary>
    public long? WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public long? WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    /// <summary>
    /// The order bill number, operation and outbound date are all optional.
    /// </summary>
    public string OrderBillNo { get; set; }
    public long? OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    public DateTime? OutboundDate { get; set; }
}
