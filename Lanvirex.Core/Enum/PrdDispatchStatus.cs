/*
 * Six dispatch order states with fixed values 0 to 5, each with a Chinese Description; the
 * Chinese-named members after them are aliases of those six values, so parsing either name stores
 * the same number.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>派工单状态；中文名是同一状态在工单流程里的叫法</summary>
public enum PrdDispatchStatus
{
    [Description("未开始")] NotStarted = 0,
    [Description("待下达")] WaitingIssue = 1,
    [Description("已下达")] Issued = 2,
    [Description("暂停")] Paused = 3,
    [Description("挂起")] Suspended = 4,
    [Description("已完工")] Finished = 5,
    新单 = WaitingIssue,
    工单已建 = WaitingIssue,
    下达 = Issued,
    已重下达 = Issued,
    资源已指定 = Issued,
    已投料 = Issued,
    执行中 = Issued,
    已完工 = Finished,
    完成 = Finished,
}
