// Stand-in for SqlSugar: SqlFunc members evaluated in .NET (the queries run in memory), and sub-queries over the store.
using System.Linq.Expressions;

namespace SqlSugar;

public static class SqlFunc
{
    /// <summary>
    /// In this stub these helpers compute their result when called directly, unlike SqlSugar, where
    /// SqlFunc members only mark an expression for translation to SQL and throw
    /// NotSupportedException if invoked.
    /// </summary>
    public static bool IsNullOrEmpty(object thisValue) => thisValue == null || thisValue is DBNull || thisValue.ToString() == "";
    public static TResult IsNull<TResult>(TResult thisValue, TResult ifNullValue) => thisValue == null ? ifNullValue : thisValue;
    public static bool StartsWith(string thisValue, string parameterValue) => thisValue != null && parameterValue != null && thisValue.StartsWith(parameterValue);
    public static bool GreaterThanOrEqual(object thisValue, object parameterValue) => thisValue != null && parameterValue != null && Sorting.Compare(thisValue, parameterValue) >= 0;
    public static bool LessThanOrEqual(object thisValue, object parameterValue) => thisValue != null && parameterValue != null && Sorting.Compare(thisValue, parameterValue) <= 0;
    public static long ToInt64(object value) => value == null ? 0 : (long)DbValue.To(value, typeof(long));
    public static TResult AggregateSum<TResult>(TResult thisValue) => throw Outside();
    public static TResult AggregateMin<TResult>(TResult thisValue) => throw Outside();
    public static TResult AggregateMax<TResult>(TResult thisValue) => throw Outside();
    public static int AggregateCount<TResult>(TResult thisValue) => throw Outside();
    public static List<TResult> AggregateList<TResult>(TResult thisValue) => throw Outside();
    /// <summary>Row number of the row in the order the rows are selected.</summary>
    public static int RowNumber(object orderByField, object partitionBy = null) => ExecCtx.Current?.NextRowNumber() ?? 1;
    /// <summary>Applies the mapping to the value of a sub-query passed by its ToSqlString() (no row reads as 0).</summary>
    public static decimal MappingColumn(Func<decimal, decimal> mapping, string subquerySql) =>
        mapping((decimal)DbValue.To(SqlSugar.Subqueryable.Resolve(subquerySql), typeof(decimal)));
    public static Subqueryable<T> Subqueryable<T>() where T : class, new() => new(null);
    public static Subqueryable<T, T2> Subqueryable<T, T2>(Expression<Func<T, T2, JoinQueryInfos>> joinExpression) where T : class, new() => new(joinExpression);
    static Exception Outside() => new NotSupportedException("SqlFunc aggregates only work inside a query expression");
}

/// <summary>A sub-query inside a query expression: evaluated against the store for each outer row.</summary>
public class Subqueryable
{
    static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Func<object>> pending = new();
    internal ISugarQueryable Query;
    internal static object Resolve(string key) => pending.TryRemove(key ?? "", out var f) ? f() : null;
    private protected static string Register(Func<object> f) { var key = "\u0001subquery:" + Guid.NewGuid(); pending[key] = f; return key; }
    private protected static SqlSugarProvider Db => ExecCtx.Current?.Db ?? throw new SqlSugarException("Subqueryable is only valid inside a query");
}

public class Subqueryable<T> : Subqueryable where T : class, new()
{
    internal Query<T> Q;
    internal Subqueryable(object join) { Q = (Query<T>)Db.Queryable<T>(); }
    public Subqueryable<T> Where(Expression<Func<T, bool>> expression) { Q.Where(expression); return this; }
    public Subqueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { if (isWhere) Q.Where(expression); return this; }
    public Subqueryable<T> OrderBy(Expression<Func<T, object>> expression) { Q.OrderBy(expression); return this; }
    public Subqueryable<T> OrderByDesc(Expression<Func<T, object>> expression) { Q.OrderBy(expression, OrderByType.Desc); return this; }
    public Subqueryable<T> GroupBy(Expression<Func<T, object>> expression) { Q.GroupBy(expression); return this; }
    public SubqueryValue<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) { var q = Q.Select(expression); return new(() => q.First()); }
    public TResult Sum<TResult>(Expression<Func<T, TResult>> expression) => Q.Sum(expression);
    public TResult Max<TResult>(Expression<Func<T, TResult>> expression) => Q.Max(expression);
    public TResult Min<TResult>(Expression<Func<T, TResult>> expression) => Q.Min(expression);
    public TResult Avg<TResult>(Expression<Func<T, TResult>> expression) => Q.Avg(expression);
    public int Count() => Q.Count();
    public bool Any() => Q.Any();
    public bool NotAny() => !Q.Any();
    public T First() => Q.First();
    public List<T> ToList() => Q.ToList();
    public string ToSqlString() { var q = Q; return Register(() => q.ToList().FirstOrDefault()); }
}

public class Subqueryable<T, T2> : Subqueryable where T : class, new()
{
    internal ISugarQueryable<T, T2> Q;
    internal Subqueryable(LambdaExpression join) { Q = Db.Queryable<T, T2>((Expression<Func<T, T2, JoinQueryInfos>>)join); }
    public Subqueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression) { Q.Where(expression); return this; }
    public TResult Select<TResult>(Expression<Func<T, T2, TResult>> expression) => Q.Select(expression).First();
    public int Count() => Q.Count();
    public bool Any() => Q.Any();
}

/// <summary>The value of a sub-query's Select: read as the value itself, or handed to MappingColumn by ToSqlString().</summary>
public sealed class SubqueryValue<TResult> : Subqueryable
{
    readonly Func<TResult> get;
    internal SubqueryValue(Func<TResult> get) { this.get = get; }
    public static implicit operator TResult(SubqueryValue<TResult> v) => v.get();
    public string ToSqlString() { var f = get; return Register(() => f()); }
}
