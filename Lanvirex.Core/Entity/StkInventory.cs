using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class StkInventory : EntityBase
{
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string BatchNo { get; set; }
    public static string OwnerNumber { get; set; }
    public static string OwnerName { get; set; }
    public static string WarehouseNumber { get; set; }
    public static string WarehouseName { get; set; }
    public static string WhAreaNumber { get; set; }
    public static string WhAreaName { get; set; }
    public static string WhLocNumber { get; set; }
    public static string WhLocName { get; set; }
    public static string ContainerNumber { get; set; }
    public static string MaterialSpecification { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static DateTime? ExpiryDate { get; set; }
    public static int Qty { get; set; }
    public static int LockQty { get; set; }
    public static int FreezeQty { get; set; }
    public static decimal AvailableQty { get; set; }
    public static decimal PreInQty { get; set; }
    public static string UnitName { get; set; }
    public static string AuxPropValueNumber { get; set; }
    public static string AuxPropValueName { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static long WarehouseId { get; set; }
    public static long WhAreaId { get; set; }
    public static long OwnerId { get; set; }
    public long MaterialId { get; set; }
    public long WhLocId { get; set; }
    public long? ContainerId { get; set; }
    public long? AuxPropValueId { get; set; }
    public long Id { get; set; }
    public long UnitId { get; set; }
    public string InventoryFrom { get; set; }
    public DateTime UpDateTime { get; set; }
    public string CreatedUserName { get; set; }
    public int StockTakingQty { get; set; }
    public int AllocatedQty { get; set; }
    public int ReservedQty { get; set; }
    public string State { get; set; }
}
