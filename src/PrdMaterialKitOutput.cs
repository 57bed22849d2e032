namespace Lanvirex.Application;

public static class PrdMaterialKitOutput
{
    public static decimal Entries_VirtualInventoryQty { get; set; }
    public static decimal Entries_MaterialShortageQty { get; set; }
    public static decimal Entries_TotalDemandDiffQty { get; set; }
    public static string MiBillNo { get; set; }
    public static DateTime? CalculationTime { get; set; }
    public static bool IsComplete { get; set; }
    public static string ProductMaterialNumber { get; set; }
    public static string ProductMaterialName { get; set; }
    public static string Entries_MaterialNumber { get; set; }
    public static string Entries_MaterialName { get; set; }
    public static decimal MaxProducibleQty { get; set; }
    public static string ProductMaterialSpecification { get; set; }
    public static decimal PlanQty { get; set; }
    public static int Entries_Seq { get; set; }
    public static string Entries_UnitNumber { get; set; }
    public static string Entries_UnitName { get; set; }
    public static decimal Entries_NeedQty { get; set; }
    public static decimal Entries_MustQty { get; set; }
    public static decimal Entries_PickedQty { get; set; }
    public static decimal Entries_UnPickedQty { get; set; }
    public static decimal Entries_PurchaseInTransitQty { get; set; }
    public static decimal Entries_ReceiveUnInQty { get; set; }
    public static decimal Entries_InventoryQty { get; set; }
    public static string Entries_IsItemComplete { get; set; }
    public static DateTime? Entries_PurchaseDeliveryDate { get; set; }
    public static DateTime? Entries_ActualDeliveryDate { get; set; }
    public static string Entries_PurchaserName { get; set; }
    public static string Entries_PurSupplierName { get; set; }
    public static DateTime? CreateTime { get; set; }
}
