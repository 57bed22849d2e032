/*
 * Dispatch bill for one operation of one PrdMi. It points to the order and its operation entry,
 * holds its own copies of material, unit, operation number and quantities, and assigns an
 * operator, a dispatcher, a start worker and optional equipment. The read-only name properties
 * read through navigations and are not stored. BuildTranCode groups bills created together.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>派工单：把制令单的一道工序按数量派给人员/设备</summary>
[SugarTable(null, "派工单")]
public class PrdDispatch : BillEntityBase
{
    public PrdDispatchStatus DispatchStatus { get; set; }
    public long MiId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MiId))]
    public PrdMi Mi { get; set; }
    /// <summary>
    /// Not a column. It returns null when Mi was not included in the query, even though MiId is
    /// set.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string MiBillNo => Mi?.BillNo;
    public long MiEntryId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MiEntryId))]
    public PrdMiEntry MiEntry { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    public int OperNo { get; set; }
    public long OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string OperNumber => Oper?.Number;
    [SugarColumn(IsIgnore = true)]
    public string OperName => Oper?.Name;
    /// <summary>工序应做数量</summary>
    public decimal OperQty { get; set; }
    /// <summary>
    /// Dispatched, finished, done and out-sourced quantities are separate columns. Nothing in this
    /// class keeps them in step with OperQty or with the PrdMiEntry quantities.
    /// </summary>
    public decimal DispatchQty { get; set; }
    public decimal FinishQty { get; set; }
    public decimal DoneQty { get; set; }
    public decimal OutSrcQty { get; set; }
    /// <summary>
    /// Non-nullable, so an unset date holds DateTime.MinValue rather than null.
    /// </summary>
    public DateTime BeginDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsOutSrc { get; set; }
    public bool IsRework { get; set; }
    /// <summary>操作员</summary>
    public long? OpEmpId { get; set; }
    /// <summary>
    /// OpEmpId and DpEmpId have navigations, but OperEmpId below has none, so that employee has to
    /// be loaded separately.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(OpEmpId))]
    public BdEmployee OpEmp { get; set; }
    /// <summary>派工员</summary>
    public long? DpEmpId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DpEmpId))]
    public BdEmployee DpEmp { get; set; }
    /// <summary>开工人员</summary>
    public long? OperEmpId { get; set; }
    public long? EquipmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(EquipmentId))]
    public EngEquipment Equipment { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string EquipmentName => Equipment?.Name;
    /// <summary>同一次生成的派工单共用的批次码</summary>
    public string BuildTranCode { get; set; }
}
