/*
 * Holds a route header with an optional material group; its ordered operations come from the
 * EngRouteEntry rows whose Id equals this route's key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>生产路线：物料或物料组的工序顺序</summary>
[SugarTable(null, "生产路线")]
public class EngRoute : BdEntityBase
{
    public long? MaterialGroupId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialGroupId))]
    public BdMaterialGroup MaterialGroup { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(EngRouteEntry.Id))]
    public List<EngRouteEntry> Entries { get; set; }
}
