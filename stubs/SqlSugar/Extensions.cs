// Stand-in for SqlSugar's small helpers: query cache hint (kept rows are read each time) and the empty test on any value.
using System.Collections;
using Newtonsoft.Json.Linq;

namespace SqlSugar;

public static class SqlSugarObjectExtensions
{
    /// <summary>The store reads current rows every time, so a cached query is the query itself.</summary>
    public static ISugarQueryable<T> WithCache<T>(this ISugarQueryable<T> query, int cacheDurationInSeconds = int.MaxValue) => query;

    /// <summary>True for null, DBNull, an empty or blank string, a JSON null/empty value and an empty collection.</summary>
    public static bool IsNullOrEmpty(this object value) => value switch
    {
        null => true,
        DBNull => true,
        string s => s.Trim() == "",
        JValue jv => jv.Value == null || jv.Value is string js && js.Trim() == "",
        IEnumerable e => !e.Cast<object>().Any(),
        _ => false
    };
}
