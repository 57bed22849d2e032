using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkInventoryPreInLog : EntityBase
{
    public static StkInvPreInLogType InvPreInLogType { get; set; }
    public static string RelBillNo { get; set; }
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
    public static string RelBillType { get; set; }
    public static string RelSourceBillNo { get; set; }
    public static int? RelSeq { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static DateTime? ExpiryDate { get; set; }
    public static decimal Qty { get; set; }
    public static decimal UpdatedQty { get; set; }
    public static string UnitNumber { get; set; }
    public static string UnitName { get; set; }
    public static string AuxPropValueNumber { get; set; }
    public static string AuxPropValueName { get; set; }
    public static DateTime CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static string GroupName { get; set; }
    public long Id { get; set; }
    public long MaterialId { get; set; }
    public long OwnerId { get; set; }
    public long? AuxPropValueId { get; set; }
    public long WarehouseId { get; set; }
    public long WhAreaId { get; set; }
    public long WhLocId { get; set; }
    public long? ContainerId { get; set; }
    public long UnitId { get; set; }
    public string RelBillKey { get; set; }
    public long? RelBillId { get; set; }
    public long? RelBillEntryId { get; set; }
    public long? RelTaskId { get; set; }
    public long CreateUserId { get; set; }
    public long TenantId { get; set; }
    public bool IsDelete { get; set; }
}
