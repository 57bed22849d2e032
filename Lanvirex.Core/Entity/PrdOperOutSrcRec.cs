/*
 * Receiving bill for out-sourced operations, for one operation and one supplier. Its entries
 * record the quantities returned against each order, operation entry and dispatch.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序委外接收单</summary>
[SugarTable(null, "工序委外接收单")]
public class PrdOperOutSrcRec : BillEntityBase
{
    public long OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    public long SupplierId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdOperOutSrcRecEntry.Id))]
    public List<PrdOperOutSrcRecEntry> Entries { get; set; }
}
