/*
 * Holds one row of the material kit query. Bill-level fields (bill number, product, plan quantity,
 * calculation time, completeness) sit beside per-entry fields prefixed Entries_.
 */
namespace Lanvirex.Application;

/// <summary>齐套列表的字段名（物料齐套查询的列）</summary>
public class PrdMaterialKitOutput
{
    public decimal Entries_VirtualInventoryQty { get; set; }
    public decimal Entries_MaterialShortageQty { get; set; }
    public decimal Entries_TotalDemandDiffQty { get; set; }
    public string MiBillNo { get; set; }
    /// <summary>
    /// Null when no calculation time is set on the row.
    /// </summary>
    public DateTime? CalculationTime { get; set; }
    public bool IsComplete { get; set; }
    public string ProductMaterialNumber { get; set; }
    public string ProductMaterialName { get; set; }
    public string Entries_MaterialNumber { get; set; }
    public string Entries_MaterialName { get; set; }
    /// <summary>
    /// Bill-level figure, stored separately from the per-entry quantities.
    /// </summary>
    public decimal MaxProducibleQty { get; set; }
    public string ProductMaterialSpecification { get; set; }
    public decimal PlanQty { get; set; }
    /// <summary>
    /// Entry sequence within the bill, usable for ordering entry columns.
    /// </summary>
    public int Entries_Seq { get; set; }
    public string Entries_UnitNumber { get; set; }
    public string Entries_UnitName { get; set; }
    public decimal Entries_NeedQty { get; set; }
    public decimal Entries_MustQty { get; set; }
    public decimal Entries_PickedQty { get; set; }
    public decimal Entries_UnPickedQty { get; set; }
    public decimal Entries_PurchaseInTransitQty { get; set; }
    public decimal Entries_ReceiveUnInQty { get; set; }
    public decimal Entries_InventoryQty { get; set; }
    /// <summary>
    /// Text, unlike the bill-level IsComplete flag, which is a bool.
    /// </summary>
    public string Entries_IsItemComplete { get; set; }
    /// <summary>
    /// Both delivery dates are nullable, so a missing purchase or actual delivery shows as null.
    /// </summary>
    public DateTime? Entries_PurchaseDeliveryDate { get; set; }
    public DateTime? Entries_ActualDeliveryDate { get; set; }
    public string Entries_PurchaserName { get; set; }
    public string Entries_PurSupplierName { get; set; }
    public DateTime? CreateTime { get; set; }
}
