/*
 * One cutter on an outbound bill. The area id and the location id each pair with a OneToOne
 * navigation that resolves the id against the target's key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>模具刀具出库单明细</summary>
[SugarTable(null, "模具刀具出库单明细")]
public class PrdCutterOutEntry : EntryEntityBase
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
}
