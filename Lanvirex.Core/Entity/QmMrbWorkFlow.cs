/*
 * Holds one MRB request tied to a required inspection report, with three child lists: reviewers,
 * final judges and judgment records. Each list is joined where the entry's Id equals this
 * request's primary key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>MRB 申请单：不合格来料的评审流程，评审人逐个裁决，最终裁决人确认</summary>
[SugarTable(null, "MRB申请单")]
public class QmMrbWorkFlow : BillEntityBase
{
    /// <summary>内部（非来料）</summary>
    public bool IsInner { get; set; }
    public long? BdWarehouseId { get; set; }
    /// <summary>
    /// JudgeStatus is nullable, so a request can exist before any judging status is set.
    /// </summary>
    public JudgeStatus? JudgeStatus { get; set; }
    public long? QmInspectPlanId { get; set; }
    public long QmInspectReportId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(QmInspectReportId))]
    public QmInspectionReport QmInspectReport { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(EntryEntityBase.Id))]
    public List<QmMrbWorkFlowJudgeUserEntry> QmMrbWorkFlowJudgeUserEntry { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(EntryEntityBase.Id))]
    public List<QmMrbWorkFlowFinalJudgeUserEntry> QmMrbWorkFlowFinalJudgeUserEntry { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(EntryEntityBase.Id))]
    public List<QmMrbWorkFlowReportEntry> QmMrbWorkFlowReportEntry { get; set; }
}
