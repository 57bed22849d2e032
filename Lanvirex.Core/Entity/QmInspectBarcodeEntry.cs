/*
 * Per-barcode result on an inspection bill. DefectReasonId and RepairResult are nullable, so a
 * barcode can have no defect reason and no repair outcome.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验单的条码：数量、不良原因与维修结果</summary>
[SugarTable(null, "检验单条码")]
public class QmInspectBarcodeEntry : EntryEntityBase
{
    public long BarcodeId { get; set; }
    public decimal InspectQty { get; set; }
    public decimal UnqualifiedQty { get; set; }
    public long? DefectReasonId { get; set; }
    public QmBarcodeRepairResult? RepairResult { get; set; }
}
