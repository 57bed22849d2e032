/*
 * Per-material line of a kit calculation. It holds demand, must, picked and unpicked quantities,
 * in-transit and received-not-stocked quantities, real and virtual stock, shortage and difference
 * quantities, and purchase dates and names.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>制令单齐套明细：一种物料的需求、库存、在途与缺料</summary>
[SugarTable(null, "制令单齐套明细")]
public class PrdMaterialKitEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    public decimal NeedQty { get; set; }
    public decimal MustQty { get; set; }
    public decimal PickedQty { get; set; }
    public decimal UnPickedQty { get; set; }
    public decimal PurchaseInTransitQty { get; set; }
    public decimal ReceiveUnInQty { get; set; }
    public decimal InventoryQty { get; set; }
    public decimal VirtualInventoryQty { get; set; }
    public decimal MaterialShortageQty { get; set; }
    public decimal TotalDemandDiffQty { get; set; }
    /// <summary>
    /// Defaults to true, so a new entry counts as complete until something sets it to false.
    /// </summary>
    public bool IsItemComplete { get; set; } = true;
    /// <summary>
    /// Both delivery dates are nullable. Purchaser and supplier are stored as names, not ids.
    /// </summary>
    public DateTime? PurchaseDeliveryDate { get; set; }
    public DateTime? ActualDeliveryDate { get; set; }
    public string PurchaserName { get; set; }
    public string PurSupplierName { get; set; }
    public string EntryMemo { get; set; }
}
