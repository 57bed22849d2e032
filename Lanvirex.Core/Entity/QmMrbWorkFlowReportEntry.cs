/*
 * Records one judgment on an MRB request for a department. The judge, result, time, memo and
 * signature are all optional; IsFinal marks the final ruling and IsCancel marks a row as voided.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>MRB 裁决记录：每个部门一行，评审人裁决后填入</summary>
[SugarTable(null, "MRB裁决记录")]
public class QmMrbWorkFlowReportEntry : EntryEntityBase
{
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    /// <summary>最终裁决</summary>
    public bool IsFinal { get; set; }
    public long? JudgeUserId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(JudgeUserId))]
    public SysUser JudgeUser { get; set; }
    /// <summary>
    /// JudgeResult and JudgeTime are nullable, so a row can exist before anyone has judged it.
    /// </summary>
    public MRBAdjudicationResult? JudgeResult { get; set; }
    public DateTime? JudgeTime { get; set; }
    public string Memo { get; set; }
    public string Signature { get; set; }
    /// <summary>反审核后作废</summary>
    public bool IsCancel { get; set; }
}
