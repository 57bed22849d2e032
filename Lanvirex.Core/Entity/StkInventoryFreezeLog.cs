using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class StkInventoryFreezeLog : EntityBase
{
    public long Id { get; set; }
    public object? InvFreezeLogType { get; set; }
    public long MaterialId { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public decimal Qty { get; set; }
    public decimal UpdatedQty { get; set; }
    public long OwnerId { get; set; }
    public long? AuxPropValueId { get; set; }
    public long WarehouseId { get; set; }
    public long WhAreaId { get; set; }
    public long WhLocId { get; set; }
    public long? ContainerId { get; set; }
    public long UnitId { get; set; }
    public string RelBillKey { get; set; }
    public string RelBillNo { get; set; }
    public string RelBillType { get; set; }
    public int? RelSeq { get; set; }
    public long? RelBillId { get; set; }
    public long? RelBillEntryId { get; set; }
    public string RelSourceBillNo { get; set; }
    public string GroupName { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public long TenantId { get; set; }
    public bool IsDelete { get; set; }
}
