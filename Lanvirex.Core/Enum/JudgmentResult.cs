/*
 * OK is 0 and NG 1, then the graded levels MI, MA and CR are 2 to 4.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验项判定</summary>
public enum JudgmentResult
{
    [Description("合格")] OK,
    [Description("不合格")] NG,
    [Description("轻微")] MI,
    [Description("主要")] MA,
    [Description("严重")] CR,
}
