/*
 * Three production-order states 0 to 2; 未生产 is an alias of NotStarted, value 0.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>制令单生产状态</summary>
public enum PrdMiStatus
{
    [Description("未开始")] NotStarted = 0,
    [Description("生产中")] Producing = 1,
    [Description("已完结")] 已完结 = 2,
    未生产 = NotStarted,
}
