using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 可扩展对象: 索引器按名称(不分大小写)读写同名属性, 没有该属性时读写 Properties;
/// JSON 中多出的字段也放入 Properties
/// </summary>
public class ExtensionObject
{
    [JsonExtensionData]
    public Dictionary<string, object> Properties { get; set; } = new(StringComparer.OrdinalIgnoreCase);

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
