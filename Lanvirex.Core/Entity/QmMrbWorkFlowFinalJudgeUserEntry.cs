/*
 * Names one final judge of an MRB request by user Id; Name is not stored and holds whatever the
 * caller fills in.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>MRB 申请单的最终裁决人</summary>
[SugarTable(null, "MRB最终裁决人")]
public class QmMrbWorkFlowFinalJudgeUserEntry : EntryEntityBase
{
    public long? JudgeUserId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(JudgeUserId))]
    public SysUser JudgeUser { get; set; }
    /// <summary>裁决人姓名（返回给前端时填入）</summary>
    [SugarColumn(IsIgnore = true)]
    public string Name { get; set; }
}
