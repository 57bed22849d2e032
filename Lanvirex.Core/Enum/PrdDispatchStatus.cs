namespace Lanvirex.Core.Enum;

public enum PrdDispatchStatus
{
    下达,
    工单已建,
    已重下达,
    完成,
    WaitingIssue,
    NotStarted,
    新单,
    执行中,
    资源已指定,
    已投料,
    Issued,
    Paused,
    已完工,
    Suspended,
    Finished,
}
