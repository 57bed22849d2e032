/*
 * Nine results numbered 0 to 8 in order with OK first; each Description holds the display text.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>IQC 检验结果</summary>
public enum IQCResult
{
    [Description("合格")] OK,
    [Description("不合格")] NG,
    [Description("复检")] Retest,
    [Description("中间")] MiDle,
    [Description("MRB")] MRB,
    [Description("退货")] Return,
    [Description("接收")] Receive,
    [Description("待确认")] ToBeConfirmed,
    [Description("待定")] TBD,
}
