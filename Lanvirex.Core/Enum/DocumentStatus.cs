using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// Bill status. The program names the same two states in several ways (from its ERP adapters and
/// older versions); those names are aliases of Draft and Approved (Normal is the approved state).
/// </summary>
public enum DocumentStatus
{
    [Description("创建")]
    Draft = 0,
    Create = Draft,
    Created = Draft,
    New = Draft,
    Unavailable = Draft,
    草稿 = Draft,
    创建 = Draft,

    [Description("已审核")]
    Approved = 1,
    Approve = Approved,
    Audit = Approved,
    Audited = Approved,
    Auditted = Approved,
    Available = Approved,
    C = Approved,
    已审核 = Approved,
    审核 = Approved,
    批准 = Approved,
    Normal = Approved,

    [Description("部分执行")]
    PartialExecuted = 3,
    [Description("未完成")]
    Incomplete = 4,
    [Description("执行中")]
    Execute = 5,
    [Description("已完成")]
    complete = 6,
    [Description("已确认")]
    已确认 = 7,
    [Description("初始化")]
    初始化 = 8,
    [Description("弃审")]
    弃审 = 9,
}
