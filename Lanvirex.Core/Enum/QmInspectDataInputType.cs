/*
 * How inspection data is entered: text 0, number 1, judgement 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验数据录入方式</summary>
public enum QmInspectDataInputType
{
    [Description("文本")] Text,
    [Description("数值")] Number,
    [Description("判定")] Judge,
}
