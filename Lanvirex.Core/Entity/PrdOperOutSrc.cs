/*
 * Operation out-sourcing bill: one operation sent to one supplier. Each entry names the PrdMi, the
 * operation entry and the dispatch bill it covers.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序委外单</summary>
[SugarTable(null, "工序委外单")]
public class PrdOperOutSrc : BillEntityBase
{
    public string EsBillNo { get; set; }
    public long OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    public long SupplierId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdOperOutSrcEntry.Id))]
    public List<PrdOperOutSrcEntry> Entries { get; set; }
}
