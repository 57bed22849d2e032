/*
 * Maps the header of an inbound notice. The header carries two separate statuses, a required
 * warehouse and optional department, supplier and customer links. It also holds several external
 * bill numbers kept as plain strings, a requested date and an optional quality flag. Its lines
 * load through Entries. Number and Name helpers read through navigations and return null unless
 * those navigations were included.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>入库通知单</summary>
[SugarTable(null, "入库通知单")]
public class StkInNotice : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    /// <summary>
    /// Status and ReceiveStatus are independent enum columns, so a change to one leaves the other
    /// as it was.
    /// </summary>
    public StkInNoticeStatus Status { get; set; }
    public StkInNoticeReceiveStatus ReceiveStatus { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    [SugarColumn(IsNullable = true)]
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    public string DepartmentNumber => Department?.Number;
    public string DepartmentName => Department?.Name;
    /// <summary>
    /// Supplier and customer are both optional, so a notice may name either, both or neither.
    /// </summary>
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
    /// <summary>
    /// These order and external bill numbers are stored as text with no navigation to any table.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string OrderBillNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SalOrderNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string NsBillNo { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? RequestDate { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string InStockType { get; set; }
    /// <summary>
    /// Nullable, so an unset value stays null rather than false.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public bool? IsNeedQuality { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string ProjectNumber { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BaseProperty { get; set; }
    /// <summary>
    /// Loads the entries whose Id equals this notice's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkInNoticeEntry.Id))]
    public List<StkInNoticeEntry> Entries { get; set; }
}
