/*
 * Inspection results 0 to 3; NotInspect (0) is the default for a new record.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验结果</summary>
public enum QmInspectResult
{
    [Description("未检验")] NotInspect,
    [Description("合格")] OK,
    [Description("无缺陷")] NotFault,
    [Description("不合格")] InspectFail,
}
