/*
 * Inbound bill for moulds and cutters. Each entry names a cutter, its area and location, and a
 * finished quantity.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具刀具入库单</summary>
[SugarTable(null, "模具刀具入库单")]
public class PrdCutterIn : BillEntityBase
{
    public long? EmployeeId { get; set; }
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdCutterInEntry.Id))]
    public List<PrdCutterInEntry> Entries { get; set; }
}
