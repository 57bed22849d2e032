/*
 * One cutter put into stock, with its area and location, an order number, an optional operation
 * and a finished quantity.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具刀具入库单明细</summary>
[SugarTable(null, "模具刀具入库单明细")]
public class PrdCutterInEntry : EntryEntityBase
{
    public long CutterId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(CutterId))]
    public EngCutter Cutter { get; set; }
    public long WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public long WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    public string OrderBillNo { get; set; }
    /// <summary>
    /// Unlike WhAreaId and WhLocId, this id is nullable, so an entry can carry no operation.
    /// </summary>
    public long? OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    public decimal FinishQty { get; set; }
    /// <summary>入库后需保养</summary>
    public bool IsUpkeep { get; set; }
}
