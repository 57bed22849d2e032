/*
 * Stores one inspection bill with its source, quantities, result and handling, plus two child
 * lists: item results in Entries and per-barcode results in BarcodeEntries. Both lists are joined
 * where the child's Id equals this bill's primary key. The source is referenced by key, bill
 * number, Id, entry Id and entry sequence together.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验单：首检、巡检、维修等检验的结果与处理方式，含条码明细</summary>
[SugarTable(null, "检验单")]
public class QmInspect : BillEntityBase
{
    public QmInspectBusinessType BusinessType { get; set; }
    public QmInspectType? InspectType { get; set; }
    public long? CustomerId { get; set; }
    public long? SupplierId { get; set; }
    public long? LineId { get; set; }
    /// <summary>
    /// OperNo and OperId are both nullable, so a bill need not name an operation.
    /// </summary>
    public int? OperNo { get; set; }
    public long? OperId { get; set; }
    public long MaterialId { get; set; }
    public long UnitId { get; set; }
    public string BatchNo { get; set; }
    public string OrderBillNo { get; set; }
    public string OutSrcBillNo { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public long? SrcBillId { get; set; }
    public long? SrcBillEntryId { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long? InspectItemId { get; set; }
    public decimal InspectQty { get; set; }
    /// <summary>
    /// The inspected, sampled, qualified and unqualified quantities are stored as given; nothing
    /// here ties them together.
    /// </summary>
    public decimal SamplingQty { get; set; }
    public decimal QualifiedQty { get; set; }
    public decimal UnqualifiedQty { get; set; }
    public QmInspectResult InspectResult { get; set; }
    public QmInspectHandle InspectHandle { get; set; }
    public long? ReworkOperId { get; set; }
    public DateTime InspectTime { get; set; }
    public long? InspectEmpId { get; set; }
    public long? OperEmpId { get; set; }
    public long? EquipmentId { get; set; }
    /// <summary>
    /// Up to three picture references, stored as text.
    /// </summary>
    public string Picture1 { get; set; }
    public string Picture2 { get; set; }
    public string Picture3 { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(QmInspectEntry.Id))]
    public List<QmInspectEntry> Entries { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(QmInspectBarcodeEntry.Id))]
    public List<QmInspectBarcodeEntry> BarcodeEntries { get; set; }
}
