/*
 * Defines the sub-items to inspect for one business type, aimed at a single material or a material
 * group through two nullable Ids, with the sub-items loaded as child entries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验项目：某业务类型下物料或物料组要检的子项</summary>
[SugarTable(null, "检验项目")]
public class QmInspectItem : BdEntityBase
{
    public QmInspectBusinessType BusinessType { get; set; }
    public long? MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long? MaterialGroupId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialGroupId))]
    public BdMaterialGroup MaterialGroup { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(QmInspectItemEntry.Id))]
    public List<QmInspectItemEntry> Entries { get; set; }
}
