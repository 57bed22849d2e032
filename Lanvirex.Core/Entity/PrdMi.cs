/*
 * Production order for one product. The header holds source references, several status enums,
 * quantities, dates, follow-line and scheduling flags, split and rework links, and the operation
 * entries. The Material*, Unit* and Department* getters read through OneToOne navigations and
 * return null when those were not included. The Entries_* properties are not columns and carry
 * only values that other code assigns.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>生产制令单：一个产品的生产任务，分录为工艺路线的各道工序</summary>
[SugarTable(null, "生产制令单")]
public class PrdMi : BillEntityBase
{
    public string EsId { get; set; }
    public string EsBillNo { get; set; }
    public string EsEntryId { get; set; }
    public PrdMiType MiType { get; set; }
    public PrdMiStatus Status { get; set; }
    /// <summary>
    /// State uses PrdBillState. It sits next to Status, OperStatus and ProdStatus, which are
    /// separate enums that this class does not derive from one another.
    /// </summary>
    public PrdBillState State { get; set; }
    public PrdOperStatus OperStatus { get; set; }
    public PrdProdStatus ProdStatus { get; set; }
    public PrdVirtualMaterialType VirtualMaterialType { get; set; }
    public bool IsDraft { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string MaterialNumber => Material?.Number;
    [SugarColumn(IsIgnore = true)]
    public string MaterialName => Material?.Name;
    [SugarColumn(IsIgnore = true)]
    public string MaterialSpecification => Material?.Specification;
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string UnitName => Unit?.Name;
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string DepartmentNumber => Department?.Number;
    [SugarColumn(IsIgnore = true)]
    public string DepartmentName => Department?.Name;
    public long? RouteId { get; set; }
    public string BatchNo { get; set; }
    /// <summary>
    /// The quantities are independent decimals. This class does not keep HeadFinishQty, MadeQty,
    /// FinishQty or StockOutQty within Qty.
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>首道工序已完工数量</summary>
    public decimal HeadFinishQty { get; set; }
    public decimal MadeQty { get; set; }
    public decimal PlanOutQty { get; set; }
    public decimal StockOutQty { get; set; }
    public decimal FinishQty { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public DateTime? PlanStartDate { get; set; }
    public DateTime? PlanFinishDate { get; set; }
    /// <summary>
    /// Unlike the other dates, BillDate is a DateTimeOffset and carries an offset, so convert it
    /// before comparing it with the DateTime fields.
    /// </summary>
    public DateTimeOffset? BillDate { get; set; }
    public string OrderBillNo { get; set; }
    public int OrderNo { get; set; }
    public string SalBillNo { get; set; }
    public string PurchaseBillNo { get; set; }
    public int PurchaseBillSeq { get; set; }
    public string PpBomBillNo { get; set; }
    /// <summary>跟线单号：同一跟线单号的制令单按物料组优先级依次排程</summary>
    public string FollowLineBillNo { get; set; }
    public BdMaterialGroupPriority MaterialGroupPriority { get; set; }
    public bool IsPrinted { get; set; }
    /// <summary>已生成排程</summary>
    public bool IsApsGenerated { get; set; }
    public bool IsExistOper { get; set; }
    /// <summary>拆分来源制令单</summary>
    public long OrigMiId { get; set; }
    public bool IsRework { get; set; }
    public string ReworkMiBillNo { get; set; }
    /// <summary>
    /// The rework links to the source order, entry and operation are nullable ids, while the source
    /// bill number, operation number and operation name are copied as text.
    /// </summary>
    public long? ReworkMiId { get; set; }
    public long? ReworkMiEntryId { get; set; }
    public long? ReworkOperId { get; set; }
    public string ReworkOperNo { get; set; }
    public string ReworkOperName { get; set; }
    /// <summary>
    /// SqlSugar loads entries whose Id equals this order's key, and only when the query includes
    /// Entries.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(PrdMiEntry.Id))]
    public List<PrdMiEntry> Entries { get; set; }
    /// <summary>
    /// Not columns. The string ones hold even the out-source flag and the operation number as text,
    /// and all of them stay null or zero unless other code assigns them.
    /// </summary>
    [SugarColumn(IsIgnore = true)] public string Entries_OperNumber { get; set; }
    [SugarColumn(IsIgnore = true)] public string Entries_OperName { get; set; }
    [SugarColumn(IsIgnore = true)] public string Entries_OperStatus { get; set; }
    [SugarColumn(IsIgnore = true)] public string Entries_OperNo { get; set; }
    [SugarColumn(IsIgnore = true)] public string Entries_IsOutSrc { get; set; }
    [SugarColumn(IsIgnore = true)] public decimal Entries_OperQty { get; set; }
    [SugarColumn(IsIgnore = true)] public decimal Entries_DispatchQty { get; set; }
    [SugarColumn(IsIgnore = true)] public decimal Entries_QualifiedQty { get; set; }
    [SugarColumn(IsIgnore = true)] public decimal Entries_UnqualifiedQty { get; set; }
    [SugarColumn(IsIgnore = true)] public decimal Entries_OutSrcQty { get; set; }
}
