/*
 * Outbound bill for moulds and cutters. Unlike the inbound bill, it keeps the order number and
 * operation on the header, so every entry shares them, and each entry names only a cutter with an
 * area and location.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具刀具出库单</summary>
[SugarTable(null, "模具刀具出库单")]
public class PrdCutterOut : BillEntityBase
{
    public long? EmployeeId { get; set; }
    public long? DepartmentId { get; set; }
    public string OrderBillNo { get; set; }
    public long? OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdCutterOutEntry.Id))]
    public List<PrdCutterOutEntry> Entries { get; set; }
}
