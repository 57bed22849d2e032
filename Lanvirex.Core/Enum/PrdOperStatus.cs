/*
 * Operation states 0 to 4; 未开始 and Waiting alias NotStarted (0), and Completed aliases Finished
 * (2).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>制令单工序状态</summary>
public enum PrdOperStatus
{
    [Description("未开始")] NotStarted = 0,
    [Description("已开工")] Started = 1,
    [Description("已完工")] Finished = 2,
    [Description("已完结")] 已完结 = 3,
    [Description("已取消")] 已取消 = 4,
    未开始 = NotStarted,
    Waiting = NotStarted,
    Completed = Finished,
}
