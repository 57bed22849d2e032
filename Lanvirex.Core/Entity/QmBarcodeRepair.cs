/*
 * Records the repair of one barcode: what was applied for (quantity, operation, defect reason,
 * source MI and inspection bills) and what the repair produced (result, unqualified quantity,
 * staff, defect reason, handling measure and rework operations). Each navigation has a matching
 * read-only name or number property marked IsIgnore, so these values are never stored and are null
 * unless the navigation was loaded. The reason given when applying and the reason found during
 * repair sit in separate columns, so both are kept.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>条码维修单：检验判报废待修的条码的维修结果（合格、让步、返修、报废）</summary>
[SugarTable(null, "条码维修单")]
public class QmBarcodeRepair : BillEntityBase
{
    public long BarcodeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BdBarcode Barcode { get; set; }
    /// <summary>
    /// Null whenever Barcode was not included in the query.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string BarcodeBarcode => Barcode?.Barcode;
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string MaterialNumber => Material?.Number;
    [SugarColumn(IsIgnore = true)]
    public string MaterialName => Material?.Name;
    [SugarColumn(IsIgnore = true)]
    public string MaterialSpecification => Material?.Specification;
    public decimal ApplyQty { get; set; }
    /// <summary>
    /// Unlike the batch release entry, ApplyOperId is required here, so every repair row names an
    /// operation.
    /// </summary>
    public long ApplyOperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ApplyOperId))]
    public EngOper ApplyOper { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string ApplyOperName => ApplyOper?.Name;
    public long? ApplyDefectReasonId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ApplyDefectReasonId))]
    public QmDefectReason ApplyDefectReason { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string ApplyDefectReasonName => ApplyDefectReason?.Name;
    public long MiId { get; set; }
    public string MiBillNo { get; set; }
    public long InspectId { get; set; }
    public string InspectBillNo { get; set; }
    /// <summary>
    /// Not stored and not derived from anything in this class; it holds whatever value the caller
    /// assigns.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string InspectResult { get; set; }
    public long? LineId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(LineId))]
    public PrdLine Line { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string LineName => Line?.Name;
    public QmBarcodeRepairResult RepairResult { get; set; }
    public decimal UnqualifiedQty { get; set; }
    public long? OperEmpId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperEmpId))]
    public BdEmployee OperEmp { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string OperEmpName => OperEmp?.Name;
    public long? EquipmentId { get; set; }
    public long? RepairEmpId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(RepairEmpId))]
    public BdEmployee RepairEmp { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string RepairEmpName => RepairEmp?.Name;
    public long? InspectItemId { get; set; }
    public long? InspectItemEntryId { get; set; }
    /// <summary>维修项目</summary>
    public string InspectChildItem { get; set; }
    public long? DefectReasonId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DefectReasonId))]
    public QmDefectReason DefectReason { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string DefectReasonName => DefectReason?.Name;
    public long? DefectProcessId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DefectProcessId))]
    public QmDefectProcess DefectProcess { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string DefectProcessName => DefectProcess?.Name;
    /// <summary>
    /// Loads rework operations whose Id equals this repair's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(QmBarcodeRepairReworkEntry.Id))]
    public List<QmBarcodeRepairReworkEntry> ReworkEntries { get; set; }
    /// <summary>
    /// This property and ReworkEntries_ReworkOperName are not stored, and nothing here fills them
    /// from ReworkEntries, so they stay empty unless the caller sets them.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string ReworkEntries_ReworkOperNo { get; set; }
    [SugarColumn(IsIgnore = true)]
    public string ReworkEntries_ReworkOperName { get; set; }
}
