/*
 * Puts one material in a stock count's scope; StkStockCount.MaterialEntries loads these rows by
 * matching their Id to the count's key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>盘点单物料范围</summary>
[SugarTable(null, "盘点单物料范围")]
public class StkStockCountMaterialEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
}
