/*
 * Describes an outbound notice header. It holds the bill type, three separate status enums, a
 * required warehouse, an optional department, supplier and customer, a push flag with external
 * ids, and order, work-bill, purchase-order and workshop references. Related master rows are
 * reached through SqlSugar navigation properties, and the *Number and *Name shortcuts return them
 * only after they are loaded. Entries lists the notice's lines.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>出库通知单</summary>
[SugarTable(null, "出库通知单")]
public class StkOutNotice : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    /// <summary>
    /// Status, AllocateStatus and RealAllocateStatus are independent columns, so changing one does
    /// not move the others. Code that advances a notice must set each one itself.
    /// </summary>
    public StkOutNoticeStatus Status { get; set; }
    public StkOutNoticeAllocateStatus AllocateStatus { get; set; }
    public StkOutNoticeRealAllocateStatus RealAllocateStatus { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    /// <summary>
    /// Department, supplier and customer are each nullable, and nothing in this entity requires
    /// exactly one of them to be set.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    public string DepartmentNumber => Department?.Number;
    public string DepartmentName => Department?.Name;
    [SugarColumn(IsNullable = true)]
    public long? SupplierId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }
    public string SupplierNumber => Supplier?.Number;
    public string SupplierName => Supplier?.Name;
    [SugarColumn(IsNullable = true)]
    public long? CustomerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(CustomerId))]
    public BdCustomer Customer { get; set; }
    public string CustomerNumber => Customer?.Number;
    public string CustomerName => Customer?.Name;
    public PushFlag PushFlag { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsBillNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string OrderBillNo { get; set; }
    [SugarColumn(Length = 500, IsNullable = true)]
    public string ReceiveAddress { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string WorkBillNo { get; set; }
    /// <summary>
    /// ProductMaterialId is a bare nullable id with no navigation property, unlike the other
    /// foreign ids on this header.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? ProductMaterialId { get; set; }
    /// <summary>
    /// OrderQty is a non-nullable decimal, so it reads 0 when never set.
    /// </summary>
    public decimal OrderQty { get; set; }
    /// <summary>
    /// PurOrderBillId is stored as text of up to 100 characters, not as a long like the other ids
    /// here.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string PurOrderBillId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string PurOrderBillNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string WorkGroup { get; set; }
    /// <summary>车间（本地建单的车间筛选）</summary>
    [SugarColumn(IsNullable = true)]
    public long? WorkshopId { get; set; }
    /// <summary>
    /// Workshop reuses BdDepartment through its own WorkshopId, so a workshop is a department row
    /// kept apart from DepartmentId.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(WorkshopId))]
    public BdDepartment Workshop { get; set; }
    [SugarColumn(Length = 200, IsNullable = true)]
    public string PBgkCombo { get; set; }
    [SugarColumn(Length = 200, IsNullable = true)]
    public string PBgkBase1Name { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string PBgkBase1StaffNumber { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(StkOutNoticeEntry.Id))]
    public List<StkOutNoticeEntry> Entries { get; set; }
}
