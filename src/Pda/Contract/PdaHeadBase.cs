/*
 * Base for bill heads, laid out like the detail base: typed common fields plus a case-insensitive
 * Properties dictionary behind a string indexer. PdaFields does the work for both. Find resolves a
 * name to a writable public property and caches the answer; Get and Set fall back to the
 * dictionary when there is none; ConvertTo coerces incoming values to the property type; CopyTo
 * moves same-named fields and extension entries from one object to another.
 */
using System.Globalization;
using System.Reflection;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 单据头基类: 常用字段为属性, 其余字段放在 Properties 中; 索引器按名称(不分大小写)读写两者
/// </summary>
public class PdaHeadBase
{
    public DateTime? Date { get; set; }
    public string SourceBillId { get; set; }
    public string SourceBillNo { get; set; }
    public string SourceBillKey { get; set; }
    public string OrgId { get; set; }
    public string OrgNumber { get; set; }
    public string OrgName { get; set; }
    public string OutOrgId { get; set; }
    public string OutOrgNumber { get; set; }
    public string OutOrgName { get; set; }
    public string SupplierId { get; set; }
    public string SupplierNumber { get; set; }
    public string SupplierName { get; set; }
    public string CustomerId { get; set; }
    public string CustomerNumber { get; set; }
    public string CustomerName { get; set; }
    public string DepartmentId { get; set; }
    public string DepartmentNumber { get; set; }
    public string DepartmentName { get; set; }
    public string WorkShopId { get; set; }
    public string WorkShopNumber { get; set; }
    public string WorkShopName { get; set; }

    /// <summary>其它字段</summary>
    public Dictionary<string, object> Properties { get; set; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Same rules as the detail indexer; Date accepts a DateTime or text parsed with the invariant
    /// culture, and empty text clears it to null.
    /// </summary>
    public object this[string key]
    {
        get => PdaFields.Get(this, Properties, key);
        set => PdaFields.Set(this, Properties, key, value);
    }
}

/// <summary>
/// 按字段名读写 Pda 数据对象: 先找同名属性(不分大小写), 找不到时用扩展字典
/// </summary>
public static class PdaFields
{
    /// <summary>
    /// Keyed by type and the name exactly as passed, so "qty" and "Qty" are separate entries that
    /// resolve to the same property. Misses are cached as null too. It is a plain Dictionary, so
    /// every access happens under the lock.
    /// </summary>
    private static readonly Dictionary<(Type, string), PropertyInfo> Cache = new();

    public static PropertyInfo Find(Type type, string name)
    {
        // Null or empty names are neither looked up nor cached.
        if (string.IsNullOrEmpty(name)) return null;
        lock (Cache)
        {
            if (!Cache.TryGetValue((type, name), out var prop))
            {
                // Properties, read-only members and indexers never match, so names of such members
                // are read and written through the dictionary.
                prop = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && p.CanWrite && p.Name != "Properties" &&
                                         p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                Cache[(type, name)] = prop;
            }
            return prop;
        }
    }

    public static object Get(object target, IDictionary<string, object> properties, string key)
    {
        var prop = Find(target.GetType(), key);
        // A matched property wins even when the dictionary also holds the key.
        if (prop != null) return prop.GetValue(target);
        return properties != null && properties.TryGetValue(key, out var value) ? value : null;
    }

    public static void Set(object target, IDictionary<string, object> properties, string key, object value)
    {
        var prop = Find(target.GetType(), key);
        if (prop != null) prop.SetValue(target, ConvertTo(value, prop.PropertyType));
        else properties[key] = value is DBNull ? null : value;
    }

    /// <summary>值转换为属性类型: 空值成为默认值, 日期和数字按文本解析</summary>
    public static object ConvertTo(object value, Type type)
    {
        var inner = Nullable.GetUnderlyingType(type);
        var isNullable = inner != null || !type.IsValueType;
        var target = inner ?? type;
        // JSON token wrappers from either JSON library are unwrapped first; a System.Text.Json
        // element other than null becomes its text and is parsed by the steps below.
        if (value is Newtonsoft.Json.Linq.JValue jv) value = jv.Value;
        if (value is System.Text.Json.JsonElement je) value = je.ValueKind == System.Text.Json.JsonValueKind.Null ? null : je.ToString();
        // Null, DBNull and empty text (for a non-string target) give null for nullable or
        // reference types and the default value otherwise, e.g. "" to int gives 0.
        if (value == null || value is DBNull || (value is string text && text.Length == 0 && target != typeof(string)))
            return isNullable ? null : Activator.CreateInstance(target);
        // Values already of the target type pass through unchanged.
        if (target.IsInstanceOfType(value)) return value;
        if (target == typeof(string))
            return value is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture);
        // Enum text is parsed by name or number ignoring case; numeric values map directly to enum
        // members.
        if (target.IsEnum) return value is string es ? System.Enum.Parse(target, es, true) : System.Enum.ToObject(target, value);
        if (target == typeof(DateTime)) return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        // Text "1" is true; any other text goes to bool.Parse, which accepts only true or false in
        // any case.
        if (target == typeof(bool) && value is string bs) return bs == "1" || bool.Parse(bs);
        // Everything else, such as "5" to decimal or a long to int, goes through
        // Convert.ChangeType with the invariant culture.
        return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }

    /// <summary>把源对象的同名字段(不分大小写)复制到目标(单据头, 明细或扩展对象), skip 中的字段除外</summary>
    public static void CopyTo(object source, object target, params string[] skip)
    {
        // Every readable, non-indexed public property of the source except Properties is offered
        // to a same-named writable property of the target.
        foreach (var prop in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead && p.Name != "Properties"))
        {
            var targetProp = Find(target.GetType(), prop.Name);
            // Skipped names are compared without regard to case.
            if (targetProp == null || skip.Contains(prop.Name, StringComparer.OrdinalIgnoreCase)) continue;
            // When conversion fails with one of these exception types, that target property keeps
            // its value and the copy goes on.
            try { targetProp.SetValue(target, ConvertTo(prop.GetValue(source), targetProp.PropertyType)); }
            catch (System.Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException) { }
        }

        // Extension entries come only from the three known base types. They go through the
        // target's indexer, so a key that names a target property is converted into that property;
        // targets of other types receive none of them.
        var extra = source switch { PdaHeadBase h => h.Properties, PdaDetailBase d => d.Properties, ExtensionObject o => o.Properties, _ => null };
        foreach (var pair in extra?.Where(p => !skip.Contains(p.Key, StringComparer.OrdinalIgnoreCase)) ?? [])
        {
            switch (target)
            {
                case PdaHeadBase h: h[pair.Key] = pair.Value; break;
                case PdaDetailBase d: d[pair.Key] = pair.Value; break;
                case ExtensionObject o: o[pair.Key] = pair.Value; break;
            }
        }
    }
}
