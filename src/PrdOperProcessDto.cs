/*
 * Data shapes used by the operation-processing calls: a paged query filter, a start-work request,
 * a first-inspection request and a finish-work report. The finish-work report carries overall
 * qualified and unqualified quantities, along with optional per-barcode details that each have
 * their own quantities, OK/NG result and repair flag. Defect reasons are turned into a
 * comma-separated list of names.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public partial class PrdMiService : PrdBaseBillService<PrdMi>, IDynamicApiController, ITransient
{
}

public class PrdOperProcessFinishWorkInfo
{
    public long DispatchId { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public long ReportEmpId { get; set; }
    public long? EquipmentId { get; set; }
    public decimal QualifiedQty { get; set; }
    public decimal UnQualifiedQty { get; set; }
    public List<QmDefectReason> DefectReasons { get; set; }
    public decimal EquipmentTime { get; set; }
    public bool IsLastReport { get; set; }
    public bool IsReleaseEquipment { get; set; }
    public DateTime FinishTime { get; set; }
    public string? Memo{ get; set; }
    public long? BarcodeId { get; set; }
    public string OkNg { get; set; }
    public bool IsRepair { get; set; }
    public long? PrdLineId { get; set; }
    public string FuncKey { get; set; }
    /// <summary>
    /// Starts as an empty list rather than null, so a report with no barcode details can be
    /// iterated directly.
    /// </summary>
    public List<PrdOperReportDeskBarcodeDetail> BarcodeDetails { get; set; } = new List<PrdOperReportDeskBarcodeDetail>();
    /// <summary>
    /// Returns an empty string when the list is null or has no items, and otherwise joins the
    /// reason names; for example, reasons named A and B give "A,B".
    /// </summary>
    public string GetDefectReasonsToString()
    {
        if (this.DefectReasons == null)
        {
            return "";
        }
        if (this.DefectReasons.Count == 0)
        {
            return "";
        }
        return string.Join(",", this.DefectReasons.Select(r => r.Name));
    }
}
public class PrdOperReportDeskBarcodeDetail
{
    /// <summary>
    /// Defaults to true, so a detail built without setting this flag counts as finished.
    /// </summary>
    public bool IsFinished { get; set; } = true;
    public long BarcodeId { get; set; }
    public decimal QualifiedQty { get; set; }
    public decimal UnQualifiedQty { get; set; }
    public string OkNg { get; set; }
    public bool IsRepair { get; set; }
}

public class PrdOperProcessFirstInspectInfo
{
    public long DispatchId { get; set; }
    public long OperEmpId { get; set; }
    public long? EquipmentId { get; set; }
}

/// <summary>
/// Paging fields come from BasePageInput, and OperStatus is nullable so the status filter can be
/// left unset.
/// </summary>
public class PrdOperProcessInput : BasePageInput
{
    public string MiBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string BatchNo { get; set; }
    public string OperNumber { get; set; }
    public string OperName { get; set; }
    public PrdOperStatus? OperStatus { get; set; }
    public string OrderBillNo { get; set; }
}

public class PrdOperProcessStartWorkInfo
{
    public long OperEmpId { get; set; }
    public long? EquipmentId { get; set; }
    public DateTime StartTime { get; set; }
    public long? BarcodeId { get; set; }
    /// <summary>
    /// Starts empty so a start request with no cutters needs no null handling.
    /// </summary>
    public List<long> CutterIds{ get; set; } = new List<long>();
}
