/*
 * Names one reviewer of an MRB request by user Id, with JudgeUser loading the user row; Name is
 * not stored and holds whatever the caller fills in.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>MRB 申请单的评审人</summary>
[SugarTable(null, "MRB评审人")]
public class QmMrbWorkFlowJudgeUserEntry : EntryEntityBase
{
    public long? JudgeUserId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(JudgeUserId))]
    public SysUser JudgeUser { get; set; }
    /// <summary>裁决人姓名（返回给前端时填入）</summary>
    [SugarColumn(IsIgnore = true)]
    public string Name { get; set; }
}
