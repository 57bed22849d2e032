using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using SqlSugar;

namespace Lanvirex.Core.Extension;

/// <summary>Property access by name, attribute lookup and navigation loading used by the generic services.</summary>
public static class ObjectExtension
{
    /// <summary>JSON text of the object (Newtonsoft, default settings).</summary>
    public static string ToJson(this object source) => Newtonsoft.Json.JsonConvert.SerializeObject(source);

    private static PropertyInfo FindProperty(Type type, string name) =>
        type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
        ?? type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>The value of a property (a path "A.B" walks through objects); null when a step is null or missing.</summary>
    public static object GetPropertyValue(this object source, string propertyName)
    {
        object value = source;
        foreach (var name in propertyName.Split('.'))
        {
            if (value == null) return null;
            if (value is IDictionary<string, object> dic) { value = dic.TryGetValue(name, out var v) ? v : null; continue; }
            value = FindProperty(value.GetType(), name)?.GetValue(value);
        }
        return value;
    }

    public static T GetPropertyValue<T>(this object source, string propertyName) => (T)ChangeType(source.GetPropertyValue(propertyName), typeof(T));

    /// <summary>Sets a property (a path "A.B" walks through objects); with isConvert the value is converted to the property's type.</summary>
    public static void SetPropertyValue(this object source, string propertyName, object value, bool isConvert)
    {
        var names = propertyName.Split('.');
        var target = names.Length == 1 ? source : source.GetPropertyValue(string.Join(".", names[..^1]));
        if (target == null) return;
        var prop = FindProperty(target.GetType(), names[^1]) ?? throw new ArgumentException($"{target.GetType().Name} has no property {names[^1]}");
        prop.SetValue(target, isConvert || (value != null && !prop.PropertyType.IsInstanceOfType(value)) ? ChangeType(value, prop.PropertyType) : value);
    }

    /// <summary>Converts a value to a type: null gives the type's default; enums from names or numbers; Nullable&lt;T&gt; as T.</summary>
    public static object ChangeType(object value, Type type)
    {
        if (value == null || value is DBNull) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(value)) return value;
        var under = Nullable.GetUnderlyingType(type) ?? type;
        if (value is string s && string.IsNullOrWhiteSpace(s) && under != typeof(string)) return under == type ? Activator.CreateInstance(under) : null;
        if (under.IsEnum) return value is string name ? System.Enum.Parse(under, name, true) : System.Enum.ToObject(under, value);
        if (under == typeof(Guid)) return Guid.Parse(value.ToString());
        return Convert.ChangeType(value, under);
    }

    /// <summary>The attribute T of a type or member (e.g. typeof(X).GetDescriptionValue&lt;SugarTable&gt;().TableDescription).</summary>
    public static T GetDescriptionValue<T>(this MemberInfo member) where T : Attribute => member.GetCustomAttribute<T>();

    /// <summary>
    /// Loads the navigation properties ([Navigate]) of the rows, down to three levels: every navigation of T and,
    /// through the lines (one-to-many), the lines' own navigations (Entries, Entries.Material, Entries.BarcodeEntries,
    /// Entries.BarcodeEntries.Barcode); with includeEntry also the navigations of the one-to-one objects.
    /// </summary>
    public static ISugarQueryable<T> IncludeNavCol<T>(this ISugarQueryable<T> query, bool includeEntry = true)
    {
        foreach (var path in NavPaths(typeof(T), 3, [typeof(T)], !includeEntry))
            query = Include(query, path);
        return query;
    }

    private static IEnumerable<List<PropertyInfo>> NavPaths(Type type, int depth, List<Type> seen, bool linesOnly)
    {
        foreach (var prop in type.GetProperties().Where(p => p.GetCustomAttribute<Navigate>() != null))
        {
            yield return [prop];
            var itemType = ItemType(prop.PropertyType);
            if (depth <= 1 || seen.Contains(itemType) || (linesOnly && itemType == prop.PropertyType)) continue;
            foreach (var sub in NavPaths(itemType, depth - 1, [.. seen, itemType], linesOnly))
                yield return [prop, .. sub];
        }
    }

    private static Type ItemType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;

    // Calls ISugarQueryable<T>.Includes(x => x.A, a => a.B, ...) for a path of navigation properties.
    private static ISugarQueryable<T> Include<T>(ISugarQueryable<T> query, List<PropertyInfo> path)
    {
        var isList = path.Select(p => ItemType(p.PropertyType) != p.PropertyType).ToList();
        var method = typeof(ISugarQueryable<T>).GetMethods().FirstOrDefault(m => m.Name == nameof(ISugarQueryable<T>.Includes)
            && m.GetGenericArguments().Length == path.Count
            && m.GetParameters().Select((p, i) => IsListReturn(p.ParameterType) == isList[i]).All(b => b));
        if (method == null) throw new NotSupportedException($"No Includes overload for the path {typeof(T).Name}.{string.Join(".", path.Select(p => p.Name))}");
        var lambdas = new List<object>();
        var from = typeof(T);
        foreach (var prop in path)
        {
            var p = Expression.Parameter(from, "u");
            lambdas.Add(Expression.Lambda(typeof(Func<,>).MakeGenericType(from, prop.PropertyType), Expression.Property(p, prop), p));
            from = ItemType(prop.PropertyType);
        }
        return (ISugarQueryable<T>)method.MakeGenericMethod(path.Select(u => ItemType(u.PropertyType)).ToArray()).Invoke(query, lambdas.ToArray());
    }

    // Expression<Func<A, List<R>>> (true) or Expression<Func<A, R>> (false).
    private static bool IsListReturn(Type expressionType)
    {
        var returnType = expressionType.GetGenericArguments()[0].GetGenericArguments()[1];
        return returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(List<>);
    }
}

/// <summary>LINQ over sequences whose item type is known only at run time (navigation lists).</summary>
public static class ObjectLinq
{
    private static object Typed(IEnumerable items, Type itemType) =>
        typeof(Enumerable).GetMethod(nameof(Enumerable.Cast))!.MakeGenericMethod(itemType).Invoke(null, [items]);

    /// <summary>A List&lt;itemType&gt; of the items.</summary>
    public static object ToList(object items, Type itemType) =>
        typeof(Enumerable).GetMethod(nameof(Enumerable.ToList))!.MakeGenericMethod(itemType).Invoke(null, [Typed((IEnumerable)items ?? Array.Empty<object>(), itemType)]);

    /// <summary>The items of first that second does not hold (by comparer).</summary>
    public static object Except<TBase>(IEnumerable<TBase> first, IEnumerable<TBase> second, Type itemType, IEqualityComparer<TBase> comparer) =>
        Typed(first.Where(a => !second.Any(b => comparer.Equals(a, b))).ToList(), itemType);

    /// <summary>The items of first that second also holds (by comparer).</summary>
    public static object Intersect<TBase>(IEnumerable<TBase> first, IEnumerable<TBase> second, Type itemType, IEqualityComparer<TBase> comparer) =>
        Typed(first.Where(a => second.Any(b => comparer.Equals(a, b))).ToList(), itemType);

    /// <summary>The items sorted ascending by a property of type keyType.</summary>
    public static object OrderBy(object items, Type itemType, string propertyName, Type keyType) =>
        Typed(((IEnumerable)items ?? Array.Empty<object>()).Cast<object>().OrderBy(u => ObjectExtension.ChangeType(u.GetPropertyValue(propertyName), keyType), Comparer<object>.Default).ToList(), itemType);
}
