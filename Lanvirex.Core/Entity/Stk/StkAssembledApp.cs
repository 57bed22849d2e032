/*
 * Stores one assembly or disassembly bill header: warehouse, optional NS warehouse and department,
 * push flag, the external references EsId and EsBillNo, and product lines as child entries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Stk;

/// <summary>组装拆卸单</summary>
[SugarTable(null, "组装拆卸单")]
public class StkAssembledApp : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    public AffairType AffairType { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    /// <summary>
    /// Derived from the Warehouse navigation and null when it was not loaded; unlike the IsIgnore
    /// fields elsewhere, these carry no SugarColumn attribute.
    /// </summary>
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    [SugarColumn(IsNullable = true)]
    public long? NsWarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(NsWarehouseId))]
    public BdNSWarehouse NsWarehouse { get; set; }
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
    /// <summary>
    /// Loads product lines whose Id equals this bill's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkAssembledAppEntry.Id))]
    public List<StkAssembledAppEntry> Entries { get; set; }
}
