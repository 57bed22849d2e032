/*
 * One returned quantity from an out-sourced operation, with order, entry and dispatch links,
 * weights, and a reference to its source bill by key, id and entry id.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序委外接收单明细</summary>
[SugarTable(null, "工序委外接收单明细")]
public class PrdOperOutSrcRecEntry : EntryEntityBase
{
    public string MiBillNo { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public string DispatchBillNo { get; set; }
    public long DispatchId { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string Specification { get; set; }
    public int OperNo { get; set; }
    public decimal Qty { get; set; }
    public decimal QualifiedQty { get; set; }
    /// <summary>
    /// UnitId has no navigation here, unlike the out-sourcing entry, so the unit has to be loaded
    /// separately.
    /// </summary>
    public long UnitId { get; set; }
    public decimal Weight { get; set; }
    public decimal TotalWeight { get; set; }
    public decimal TotalRealWeight { get; set; }
    /// <summary>完工数等于合格数</summary>
    public bool IsFinishEqQualified { get; set; }
    public string SrcBillKey { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
}
