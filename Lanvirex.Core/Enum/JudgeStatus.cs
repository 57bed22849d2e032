/*
 * Five states numbered 0 to 4; Approved (4) is displayed as 已完成.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>MRB 裁决状态</summary>
public enum JudgeStatus
{
    [Description("新建")] New,
    [Description("已创建")] Create,
    [Description("待处理")] WaitingProcess,
    [Description("待确认")] ToBeConfirmed,
    [Description("已完成")] Approved,
}
