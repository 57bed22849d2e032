/*
 * Maps the header of a stock count bill for one warehouse, with name, type, status and push
 * columns. Three child lists load by matching their Id to this bill's key: Entries holds the
 * counted lines, WhAreaEntries the areas in scope and MaterialEntries the materials in scope.
 * Warehouse Number and Name are null unless the Warehouse navigation is loaded.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>盘点单</summary>
[SugarTable(null, "盘点单")]
public class StkStockCount : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    [SugarColumn(Length = 200, IsNullable = true)]
    public string Name { get; set; }
    /// <summary>
    /// Required enum column; a new count with no value set takes the enum's default.
    /// </summary>
    public StockCountStatus StockCountStatus { get; set; }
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
    [Navigate(NavigateType.OneToMany, nameof(StkStockCountEntry.Id))]
    public List<StkStockCountEntry> Entries { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(StkStockCountWhAreaEntry.Id))]
    public List<StkStockCountWhAreaEntry> WhAreaEntries { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(StkStockCountMaterialEntry.Id))]
    public List<StkStockCountMaterialEntry> MaterialEntries { get; set; }
}
