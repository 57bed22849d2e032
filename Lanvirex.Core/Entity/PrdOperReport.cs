/*
 * Operation report for one dispatch. It holds the reporter, finished, qualified and unqualified
 * quantities, times and defect reasons, and links the PrdMi, entry, dispatch and operation by
 * plain ids.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序汇报单：报工人员在一道工序上完成的合格/不合格数量与工时</summary>
[SugarTable(null, "工序汇报单")]
public class PrdOperReport : BillEntityBase
{
    public long ReportEmpId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ReportEmpId))]
    public BdEmployee ReportEmp { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public long DispatchId { get; set; }
    public int OperNo { get; set; }
    public long OperId { get; set; }
    public long? EquipmentId { get; set; }
    public decimal QualifiedQty { get; set; }
    public decimal UnQualifiedQty { get; set; }
    /// <summary>
    /// FinishQty is its own column. This class does not require it to equal QualifiedQty plus
    /// UnQualifiedQty.
    /// </summary>
    public decimal FinishQty { get; set; }
    /// <summary>实际工时</summary>
    public decimal ActualTime { get; set; }
    public decimal UsedHumanTime { get; set; }
    public decimal EquipmentTime { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? FinishTime { get; set; }
    /// <summary>本工序最后一次汇报</summary>
    public bool IsLastReport { get; set; }
    public bool IsReleaseEquipment { get; set; }
    /// <summary>不良原因，逗号分隔</summary>
    public string DefectReasons { get; set; }
    /// <summary>
    /// These navigated rows sit next to the comma-separated DefectReasons text. Changing one does
    /// not update the other.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(PrdOperReportDefectReason.Id))]
    public List<PrdOperReportDefectReason> PrdOperReportDefectReasons { get; set; }
}
