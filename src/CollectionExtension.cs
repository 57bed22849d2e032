namespace Lanvirex.Application;

public static class CollectionExtension
{
    /// <summary>Removes the items that match and returns them.</summary>
    public static List<T> RemoveAllWhere<T>(this List<T> source, Func<T, bool> predicate)
    {
        var removed = source.Where(predicate).ToList();
        source.RemoveAll(u => predicate(u));
        return removed;
    }
}
