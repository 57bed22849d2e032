/*
 * Maps the header of a transfer bill: type, source warehouse, optional destination warehouse and
 * department, push columns and an extra Bin2D1 text. Entries loads the lines whose Id equals this
 * bill's key; Number and Name helpers are null unless their navigations were loaded.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>调拨单</summary>
[SugarTable(null, "调拨单")]
public class StkTransfer : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    /// <summary>
    /// Nullable, and unlike Warehouse it has no Number or Name helper, so callers must read
    /// DestWarehouse directly after including it.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? DestWarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWarehouseId))]
    public BdWarehouse DestWarehouse { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    public string DepartmentNumber => Department?.Number;
    public string DepartmentName => Department?.Name;
    public PushFlag PushFlag { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsBillNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string Bin2D1 { get; set; }
    /// <summary>
    /// The child's Id must equal this bill's key; each line's own key is EntryId.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkTransferEntry.Id))]
    public List<StkTransferEntry> Entries { get; set; }
}
