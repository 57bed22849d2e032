/*
 * Defines a bill of materials header for one parent material and unit, with child lines loaded as
 * Entries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>物料清单（BOM）</summary>
[SugarTable(null, "物料清单")]
public class EngBom : BdEntityBase
{
    /// <summary>
    /// EsId and EsNumber carry no column attributes, so SqlSugar maps them with its default
    /// settings.
    /// </summary>
    public string EsId { get; set; }
    public string EsNumber { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    /// <summary>物料属性</summary>
    public string MaterialProp { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    /// <summary>
    /// One-to-many on EngBomEntry.Id, meaning the lines whose Id equals this BOM's key; they are
    /// filled only when the query includes them.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(EngBomEntry.Id))]
    public List<EngBomEntry> Entries { get; set; }
}
