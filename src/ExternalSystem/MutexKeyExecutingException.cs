/*
 * Exception with a fixed message saying the same bill is already being processed.
 */
namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 同一互斥键正在执行
/// </summary>
public class MutexKeyExecutingException : Exception
{
    public MutexKeyExecutingException() : base("相同的单据正在处理中") { }
}
