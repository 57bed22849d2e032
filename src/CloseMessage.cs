/*
 * Reasons a process step was closed; a single value is defined.
 */
namespace Lanvirex.Application;

/// <summary>工序关闭的原因</summary>
public enum CloseMessage
{
    通过工序列表关闭,
}
