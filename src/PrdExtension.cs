namespace Lanvirex.Application;

/// <summary>生产模块用的集合扩展</summary>
public static class PrdExtension
{
    /// <summary>集合为 null 或没有元素</summary>
    public static bool IsAnyEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
}
