/*
 * Transfer bill for moulds and cutters. Each entry moves one cutter from a source area and
 * location to a destination area and location.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具刀具调拨单</summary>
[SugarTable(null, "模具刀具调拨单")]
public class PrdCutterTransfer : BillEntityBase
{
    public long? EmployeeId { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdCutterTransferEntry.Id))]
    public List<PrdCutterTransferEntry> Entries { get; set; }
}
