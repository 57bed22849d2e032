using Lanvirex.Core.Entity;

namespace Lanvirex.Core.EqualityComparers;

/// <summary>Two detail lines are the same line when their EntryId is the same.</summary>
public class EntryEntityEqualityComparer<T> : IEqualityComparer<T> where T : EntryEntityBase
{
    public static readonly EntryEntityEqualityComparer<T> Instance = new();

    public bool Equals(T x, T y) => ReferenceEquals(x, y) || (x != null && y != null && x.EntryId == y.EntryId);

    public int GetHashCode(T obj) => obj.EntryId.GetHashCode();
}
