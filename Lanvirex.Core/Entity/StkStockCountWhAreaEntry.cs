/*
 * Puts one warehouse area in a stock count's scope; StkStockCount.WhAreaEntries loads these rows
 * by matching their Id to the count's key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>盘点单库区范围</summary>
[SugarTable(null, "盘点单库区范围")]
public class StkStockCountWhAreaEntry : EntryEntityBase
{
    public long WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public string WhAreaNumber => WhArea?.Number;
    public string WhAreaName => WhArea?.Name;
}
