namespace Lanvirex.Core.Enum;

public enum DocumentStatus
{
    Approved,
    Audited,
    Draft,
    Normal,
    Audit,
    Auditted,
    PartialExecuted,
    Incomplete,
    已审核,
    Approve,
    Create,
    草稿,
    Execute,
    Available,
    已确认,
    New,
    初始化,
    创建,
    弃审,
    审核,
    C,
    批准,
    Created,
    complete,
}
