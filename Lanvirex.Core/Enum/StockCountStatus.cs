/*
 * Stock count states 0 to 3: new, counting, finished, terminated.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>盘点状态</summary>
public enum StockCountStatus
{
    [Description("新建")]
    New,
    [Description("盘点中")]
    盘点中,
    [Description("盘点结束")]
    盘点结束,
    [Description("已终止")]
    已终止,
}
