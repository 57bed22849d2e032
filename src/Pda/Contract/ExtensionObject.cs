using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 可扩展对象: 索引器按名称(不分大小写)读写同名属性, 没有该属性时读写 Properties;
/// JSON 中多出的字段也放入 Properties
/// </summary>
public class ExtensionObject
{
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
            _properties = value == null ? null : new(value, StringComparer.OrdinalIgnoreCase);
            foreach (var key in _properties?.Keys.Where(k => PdaFields.Find(GetType(), k) != null).ToList() ?? [])
            {
                PdaFields.Set(this, _properties, key, _properties[key]);
                _properties.Remove(key);
            }
        }
    }

    public object this[string key]
    {
        get
        {
            var value = PdaFields.Get(this, Properties, key);
            return value is JValue jv ? jv.Value : value;
        }
        set
        {
            Properties ??= new(StringComparer.OrdinalIgnoreCase);
            PdaFields.Set(this, Properties, key, value);
        }
    }

    /// <summary>是否有该字段(属性或扩展字段)</summary>
    public bool ContainsKey(string key) => PdaFields.Find(GetType(), key) != null || Properties?.ContainsKey(key) == true;
}
