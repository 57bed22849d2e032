using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class QmBarcodeRepair : BillEntityBase
{
    public static string BarcodeBarcode { get; set; }
    public static string BillNo { get; set; }
    public static string ApplyOperName { get; set; }
    public static string InspectResult { get; set; }
    public static string DocumentStatus { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string MaterialSpecification { get; set; }
    public static string ApplyDefectReasonName { get; set; }
    public static decimal ApplyQty { get; set; }
    public static int UnqualifiedQty { get; set; }
    public static int RepairResult { get; set; }
    public static string MiBillNo { get; set; }
    public static string InspectBillNo { get; set; }
    public static string LineName { get; set; }
    public static string OperEmpName { get; set; }
    public static string RepairEmpName { get; set; }
    public static string DefectReasonName { get; set; }
    public static string DefectProcessName { get; set; }
    public static string ReworkEntries_ReworkOperNo { get; set; }
    public static string ReworkEntries_ReworkOperName { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public string? InspectChildItem { get; set; }
    public long? DefectReasonId { get; set; }
    public long? DefectProcessId { get; set; }
    public long InspectItemId { get; set; }
    public long InspectItemEntryId { get; set; }
    public int? ReworkEntries { get; set; }
    public long MiId { get; set; }
    public long Id { get; set; }
    public string Barcode { get; set; }
    public long BarcodeId { get; set; }
    public long MaterialId { get; set; }
    public long ApplyOperId { get; set; }
    public long ApplyDefectReasonId { get; set; }
    public long InspectId { get; set; }
    public long LineId { get; set; }
    public long? OperEmpId { get; set; }
    public long? EquipmentId { get; set; }
    public long? RepairEmpId { get; set; }
}
