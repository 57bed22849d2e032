/*
 * Combines declared properties and a case-insensitive extension dictionary behind one IDictionary
 * view. PdaFields resolves a name to a declared property for reads and writes, and every other
 * name goes to Properties. Json.NET fills Properties with unknown JSON fields, and its setter
 * moves any entry that matches a declared property into that property. Enumeration, Keys, Values
 * and Count are rebuilt from the properties and extension fields on each call.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 可扩展对象: 索引器按名称(不分大小写)读写同名属性, 没有该属性时读写 Properties;
/// JSON 中多出的字段也放入 Properties; 作为字典(如映射到 Dictionary)时依次给出属性和扩展字段
/// </summary>
[JsonObject]
public class ExtensionObject : IDictionary<string, object>
{
    /// <summary>
    /// Starts out case-insensitive, so "qty" and "Qty" refer to the same extension field.
    /// </summary>
    private Dictionary<string, object> _properties = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// 扩展字段; 名称不分大小写. 赋值的字典(如从另一种明细映射复制来的)同样不分大小写, 其中与属性同名的值写入属性, 与索引器写入时一样
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, object> Properties
    {
        get => _properties;
        set
        {
            // Copies the incoming dictionary with a case-insensitive comparer. Assigning null
            // leaves the object with no extension fields until the indexer recreates them.
            _properties = value == null ? null : new(value, StringComparer.OrdinalIgnoreCase);
            // Loops over a snapshot of keys because matching keys are removed inside the loop.
            // Only names that PdaFields.Find resolves to a member of this type are moved.
            foreach (var key in _properties?.Keys.Where(k => PdaFields.Find(GetType(), k) != null).ToList() ?? [])
            {
                // The value is written to the property and then dropped from the extension fields,
                // so one name never lives in both places.
                PdaFields.Set(this, _properties, key, _properties[key]);
                _properties.Remove(key);
            }
        }
    }

    public object this[string key]
    {
        get
        {
            // PdaFields decides whether the name resolves to a property or to the extension
            // dictionary.
            var value = PdaFields.Get(this, Properties, key);
            // Json.NET stores primitive extension values as JValue, which is unwrapped here so
            // callers receive the plain value.
            return value is JValue jv ? jv.Value : value;
        }
        set
        {
            // Properties can be null after a null assignment, so a new case-insensitive dictionary
            // is created before writing.
            Properties ??= new(StringComparer.OrdinalIgnoreCase);
            PdaFields.Set(this, Properties, key, value);
        }
    }

    /// <summary>是否有该字段(属性或扩展字段)</summary>
    public bool ContainsKey(string key) => PdaFields.Find(GetType(), key) != null || Properties?.ContainsKey(key) == true;

    /// <summary>
    /// Lists the public instance properties that PdaFields.Find maps back to the same property,
    /// then the extension keys, with each value read through the indexer.
    /// </summary>
    private IEnumerable<KeyValuePair<string, object>> Pairs() =>
        GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
            .Where(p => PdaFields.Find(GetType(), p.Name) == p).Select(p => p.Name)
            .Concat(Properties?.Keys.ToList() ?? [])
            .Select(k => new KeyValuePair<string, object>(k, this[k]));

    /// <summary>
    /// Each enumeration rebuilds the pairs, so it reflects changes made since the last call.
    /// </summary>
    IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator() => Pairs().GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Pairs().GetEnumerator();
    ICollection<string> IDictionary<string, object>.Keys => Pairs().Select(p => p.Key).ToList();
    ICollection<object> IDictionary<string, object>.Values => Pairs().Select(p => p.Value).ToList();
    /// <summary>
    /// Count enumerates all pairs through reflection on each call.
    /// </summary>
    int ICollection<KeyValuePair<string, object>>.Count => Pairs().Count();
    bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;
    void IDictionary<string, object>.Add(string key, object value) => this[key] = value;
    void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => this[item.Key] = item.Value;
    /// <summary>
    /// Clears only the extension fields, so declared properties keep their values.
    /// </summary>
    void ICollection<KeyValuePair<string, object>>.Clear() => Properties?.Clear();
    /// <summary>
    /// Compares key and value with the default equality of KeyValuePair, so a boxed value must be
    /// Equal to the stored one.
    /// </summary>
    bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => Pairs().Contains(item);
    void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int index) => Pairs().ToList().CopyTo(array, index);
    /// <summary>
    /// Removes only extension fields. A name that maps to a declared property returns false and
    /// keeps its value.
    /// </summary>
    bool IDictionary<string, object>.Remove(string key) => Properties?.Remove(key) == true;
    bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Properties?.Remove(item.Key) == true;

    bool IDictionary<string, object>.TryGetValue(string key, out object value)
    {
        // Yields null and false for unknown names instead of throwing. ContainsKey is evaluated
        // twice.
        value = ContainsKey(key) ? this[key] : null;
        return ContainsKey(key);
    }
}
