/*
 * Repair results 0 to 4; 合格 (4) is a separate batch-release value and not an alias of Approve (0).
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>维修结果</summary>
public enum QmBarcodeRepairResult
{
    [Description("合格")] Approve,
    [Description("让步接收")] Concession,
    [Description("返修")] Rework,
    [Description("报废")] Scrap,
    [Description("批量放行合格")] 合格,
}
