namespace Lanvirex.Application;

/// <summary>Two query tables are the same table when they have the same alias.</summary>
public class QueryTableInfoCompare : IEqualityComparer<QueryTableInfo>
{
    public bool Equals(QueryTableInfo x, QueryTableInfo y) => ReferenceEquals(x, y) || (x != null && y != null && x.AsName == y.AsName);

    public int GetHashCode(QueryTableInfo obj) => obj?.AsName?.GetHashCode() ?? 0;
}
