namespace Lanvirex.Application;

/// <summary>Conditional filtering of in-memory sequences, like the query WhereIF.</summary>
public static class EnumerableExtension
{
    /// <summary>Filters by predicate when condition is true; otherwise returns the sequence unchanged.</summary>
    public static IEnumerable<T> WhereIF<T>(this IEnumerable<T> source, bool condition, Func<T, bool> predicate) =>
        condition ? source.Where(predicate) : source;
}
