// Stand-in for SqlSugar: conversion of values between .NET and SQLite (enums/bools as integers, dates as ISO text, JSON columns as text).
using System.Globalization;
using Newtonsoft.Json;

namespace SqlSugar;

internal static class DbValue
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    internal static bool IsSimple(Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(DateTimeOffset)
            || t == typeof(Guid) || t == typeof(TimeSpan) || t == typeof(byte[]) || t == typeof(DateOnly) || t == typeof(TimeOnly);
    }

    internal static bool IsStorable(EntityColumnInfo c) => c.IsJson || IsSimple(c.PropertyInfo.PropertyType);

    /// <summary>SQLite column type for a property type.</summary>
    internal static string SqlType(EntityColumnInfo c)
    {
        if (c.IsJson) return "TEXT";
        var t = c.UnderType;
        if (t.IsEnum || t == typeof(bool) || t == typeof(long) || t == typeof(int) || t == typeof(short) || t == typeof(byte)
            || t == typeof(ulong) || t == typeof(uint) || t == typeof(ushort) || t == typeof(sbyte)) return "INTEGER";
        if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return "REAL";
        if (t == typeof(byte[])) return "BLOB";
        return "TEXT";
    }

    /// <summary>A .NET value as it is written to SQLite.</summary>
    internal static object ToDb(object v, bool json = false)
    {
        if (v == null || v is DBNull) return DBNull.Value;
        if (json) return v is string js ? js : JsonConvert.SerializeObject(v);
        switch (v)
        {
            case string or long or int or double or byte[]: return v;
            case bool b: return b ? 1L : 0L;
            case Enum e: return Convert.ToInt64(e, Inv);
            case decimal d: return (double)d;
            case float f: return (double)f;
            case DateTime dt: return dt.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", Inv).TrimEnd('.');
            case DateTimeOffset dto: return dto.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", Inv);
            case DateOnly dOnly: return dOnly.ToString("yyyy-MM-dd", Inv);
            case TimeOnly tOnly: return tOnly.ToString("HH:mm:ss.FFFFFFF", Inv).TrimEnd('.');
            case Guid g: return g.ToString();
            case TimeSpan ts: return ts.ToString("c", Inv);
            case char c: return c.ToString();
            case short or byte or sbyte or ushort or uint: return Convert.ToInt64(v, Inv);
            case ulong ul: return (long)ul;
        }
        return IsSimple(v.GetType()) ? v.ToString() : JsonConvert.SerializeObject(v);
    }

    /// <summary>A value read from SQLite (or any value) converted to a .NET type.</summary>
    public static object To(object v, Type type)
    {
        if (v == null || v is DBNull)
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(v) && !(type == typeof(object) && v is DBNull)) return v;
        var t = Nullable.GetUnderlyingType(type) ?? type;
        if (t.IsInstanceOfType(v)) return v;
        try
        {
            if (t.IsEnum)
            {
                if (v is string es) return long.TryParse(es, out var n) ? Enum.ToObject(t, n) : Enum.Parse(t, es, true);
                return Enum.ToObject(t, Convert.ToInt64(v, Inv));
            }
            if (t == typeof(bool))
            {
                if (v is string bs) return bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase);
                return Convert.ToDouble(v, Inv) != 0;
            }
            if (t == typeof(string)) return v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", Inv) : Convert.ToString(v, Inv);
            if (t == typeof(DateTime))
            {
                if (v is string ds) return ds.Length == 0 && Nullable.GetUnderlyingType(type) != null ? null : DateTime.Parse(ds, Inv, DateTimeStyles.AllowWhiteSpaces);
                if (v is DateTimeOffset o) return o.DateTime;
                return DateTime.FromOADate(Convert.ToDouble(v, Inv));
            }
            if (t == typeof(DateTimeOffset)) return v is DateTime dt2 ? new DateTimeOffset(dt2) : DateTimeOffset.Parse(Convert.ToString(v, Inv), Inv);
            if (t == typeof(DateOnly)) return v is DateTime dt3 ? DateOnly.FromDateTime(dt3) : DateOnly.FromDateTime(DateTime.Parse(Convert.ToString(v, Inv), Inv));
            if (t == typeof(TimeOnly)) return v is DateTime dt4 ? TimeOnly.FromDateTime(dt4) : TimeOnly.Parse(Convert.ToString(v, Inv), Inv);
            if (t == typeof(Guid)) return v is byte[] gb ? new Guid(gb) : Guid.Parse(Convert.ToString(v, Inv));
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(Convert.ToString(v, Inv), Inv);
            if (t == typeof(byte[])) return v is string s64 ? Convert.FromBase64String(s64) : v;
            if (t == typeof(char)) return Convert.ToString(v, Inv) is { Length: > 0 } cs ? cs[0] : default(char);
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (v is string ns)
                {
                    if (string.IsNullOrWhiteSpace(ns)) return Nullable.GetUnderlyingType(type) != null ? null : Activator.CreateInstance(t);
                    return Convert.ChangeType(decimal.Parse(ns, NumberStyles.Float, Inv), t, Inv);
                }
                if (v is bool vb) v = vb ? 1 : 0;
                if (v is Enum) v = Convert.ToInt64(v, Inv);
                return Convert.ChangeType(v, t, Inv);
            }
            if (v is string json && !IsSimple(t)) return JsonConvert.DeserializeObject(json, type);
            if (v is System.IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(v, t, Inv);
            return v;
        }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
        {
            throw new SqlSugarException($"Cannot convert '{v}' ({v.GetType().Name}) to {type.Name}", ex);
        }
    }
}
