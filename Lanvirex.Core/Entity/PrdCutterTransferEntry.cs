/*
 * One cutter moved between two area and location pairs. Each of the four ids has its own OneToOne
 * navigation, so source and destination load separately, and a query must include both to show the
 * full move.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具刀具调拨单明细</summary>
[SugarTable(null, "模具刀具调拨单明细")]
public class PrdCutterTransferEntry : EntryEntityBase
{
    public long CutterId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(CutterId))]
    public EngCutter Cutter { get; set; }
    public long SrcWhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SrcWhAreaId))]
    public BdWhArea SrcWhArea { get; set; }
    public long SrcWhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SrcWhLocId))]
    public BdWhLoc SrcWhLoc { get; set; }
    public long DestWhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWhAreaId))]
    public BdWhArea DestWhArea { get; set; }
    public long DestWhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWhLocId))]
    public BdWhLoc DestWhLoc { get; set; }
}
