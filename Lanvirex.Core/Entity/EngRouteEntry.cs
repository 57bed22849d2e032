/*
 * Holds one operation step of a route, with its sequence number, operation, work time, per-step
 * flags and memo.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>生产路线的工序</summary>
[SugarTable(null, "生产路线工序")]
public class EngRouteEntry : EntryEntityBase
{
    public int OperNo { get; set; }
    public long OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    public decimal WorkTime { get; set; }
    /// <summary>
    /// These nullable flags let a step leave the value unset, unlike the plain bools below, which
    /// always hold true or false.
    /// </summary>
    public bool? IsLastInspect { get; set; }
    public bool? IsFirstInspect { get; set; }
    public bool? IsPreOperStartCheck { get; set; }
    public bool IsBindRawMaterialBarcode { get; set; }
    public bool IsCollectEquipmentImage { get; set; }
    public bool IsCheckPassStation { get; set; }
    public bool IsEquipmentApiReceive { get; set; }
    public string Memo { get; set; }
}
