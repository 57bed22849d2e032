/*
 * Maps the header of a batch adjustment bill. The header has a required warehouse, a bill type
 * string and push/external-id fields. Its lines load through Entries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>批次调整单</summary>
[SugarTable(null, "批次调整单")]
public class StkBatchAdjust : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    public PushFlag PushFlag { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsBillNo { get; set; }
    /// <summary>
    /// Loads the entries whose Id equals this bill's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkBatchAdjustEntry.Id))]
    public List<StkBatchAdjustEntry> Entries { get; set; }
}
