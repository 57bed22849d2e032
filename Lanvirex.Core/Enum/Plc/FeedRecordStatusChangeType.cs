/*
 * Gives the start and end signal kinds the fixed numbers 0 and 1.
 */
namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 下料记录状态变更类型：开始信号或结束信号
/// </summary>
public enum FeedRecordStatusChangeType
{
    FeedStart = 0,
    FeedEnd = 1,
}
