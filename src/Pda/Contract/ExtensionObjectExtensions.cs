/*
 * Adds dictionary-like operations to ExtensionObject. Enumeration yields its readable, writable,
 * non-indexed public properties first, then the entries of its Properties collection. Contains
 * looks a name up among public properties and those entries without regard to case. Add writes
 * through the object's indexer.
 */
using System.Reflection;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 扩展对象的字段集合操作: 遍历(可写属性和扩展字段), 是否有字段, 添加字段
/// </summary>
public static class ExtensionObjectExtensions
{
    public static IEnumerator<KeyValuePair<string, object>> GetEnumerator(this ExtensionObject obj)
    {
        // Properties itself is left out here so the collection is not yielded as a single field;
        // its entries come from the second loop instead.
        foreach (var prop in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead && p.CanWrite && p.Name != nameof(ExtensionObject.Properties)))
        {
            yield return new KeyValuePair<string, object>(prop.Name, prop.GetValue(obj));
        }

        // The entries are copied to a list when this loop starts; a null Properties adds no
        // entries.
        foreach (var pair in obj.Properties?.ToList() ?? new List<KeyValuePair<string, object>>())
        {
            yield return pair;
        }
    }

    /// <summary>是否有该字段(属性或扩展字段); 名称不分大小写, 与索引器读写时一样, 调用方的第二个参数(true/false)不改变查找</summary>
    public static bool Contains(this ExtensionObject obj, string key, bool _ = true)
    {
        const StringComparison comparison = StringComparison.OrdinalIgnoreCase;
        return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Any(p => p.GetIndexParameters().Length == 0 && p.Name.Equals(key, comparison))
               || obj.Properties?.Keys.Any(k => k.Equals(key, comparison)) == true;
    }

    /// <summary>添加(或覆盖)字段</summary>
    public static void Add(this ExtensionObject obj, string key, object value) => obj[key] = value;
}
