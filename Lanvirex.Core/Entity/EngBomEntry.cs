/*
 * Holds one child line of a BOM, with the child material, its property and unit, and the quantity;
 * the line's Id links it to the BOM.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>物料清单子项：每生产一件父项要用的子项数量</summary>
[SugarTable(null, "物料清单子项")]
public class EngBomEntry : EntryEntityBase
{
    public string EsEntryId { get; set; }
    public long ChildMaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ChildMaterialId))]
    public BdMaterial ChildMaterial { get; set; }
    public string ChildMaterialProp { get; set; }
    public long ChildUnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ChildUnitId))]
    public BdUnit ChildUnit { get; set; }
    /// <summary>
    /// Non-nullable decimal, so a line with no quantity stores 0; a value of 2.5 with a kg
    /// ChildUnit means 2.5 kg of the child.
    /// </summary>
    public decimal Qty { get; set; }
}
