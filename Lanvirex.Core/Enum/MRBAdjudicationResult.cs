/*
 * Eight results numbered 0 to 7; the two conditional release kinds are 6 and 7.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>MRB 裁决结果</summary>
public enum MRBAdjudicationResult
{
    [Description("特采")] TX,
    [Description("挑选")] TC,
    [Description("退货")] TH,
    [Description("隔离")] GL,
    [Description("返工")] FG,
    [Description("报废")] BF,
    [Description("有条件放行-接收")] ConditionalReleaseAcceptance,
    [Description("有条件放行-返工")] ConditionalReleaseRework,
}
