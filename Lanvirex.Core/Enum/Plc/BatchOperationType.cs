/*
 * Explicit values 0 to 2, so reordering keeps their numbers.
 */
namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 下料记录批号的生成时机：下料开始、下料结束，或循环（沿用目标罐已有记录的批号）
/// </summary>
public enum BatchOperationType
{
    Start = 0,
    End = 1,
    Cycle = 2,
}
