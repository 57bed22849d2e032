/*
 * Maps the header of a stock adjustment bill to a SqlSugar table. It carries a required warehouse,
 * optional department, supplier, customer, employee and stock-department links, plus free-text
 * classification fields. Its lines are reached through Entries. As with the other bill headers,
 * each Number and Name helper reads through a navigation and yields null when that navigation was
 * not included in the query.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存调整单</summary>
[SugarTable(null, "库存调整单")]
public class StkAdjustment : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    /// <summary>
    /// Non-nullable, so every adjustment bill must point at a warehouse, while the other party
    /// links below are optional.
    /// </summary>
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
    /// <summary>
    /// Kept alongside EsId and EsBillNo, which are optional strings of at most 100 characters.
    /// </summary>
    public PushFlag PushFlag { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsBillNo { get; set; }
    [SugarColumn(Length = 200, IsNullable = true)]
    public string ContractProject { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string OutType { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string Expense { get; set; }
    [SugarColumn(Length = 200, IsNullable = true)]
    public string ProjectName { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? EmployeeId { get; set; }
    /// <summary>
    /// Unlike the other links, Employee has no derived Number or Name helpers; callers read them
    /// from the navigation directly.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(EmployeeId))]
    public BdEmployee Employee { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? StockDepartmentId { get; set; }
    /// <summary>
    /// Navigates to the same BdDepartment table as Department, but through its own key, so the two
    /// departments can differ.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(StockDepartmentId))]
    public BdDepartment StockDepartment { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string StorageType { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string InventoryDirection { get; set; }
    /// <summary>
    /// Loads the entries whose Id equals this bill's primary key, so each entry's Id must carry the
    /// owning bill's key for it to appear here.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkAdjustmentEntry.Id))]
    public List<StkAdjustmentEntry> Entries { get; set; }
}
