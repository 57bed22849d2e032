using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Newtonsoft.Json;
using System.Collections;
using System.Reflection;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;

/// <summary>
/// 英文逗号分割List
/// </summary>
public class ListToSeparatorConverter:JsonConverter
{
    /// <summary>
    /// 写入Json(使用英文逗号进行拼接，可获取所有属性标识)
    /// </summary>
    /// <param name="writer"><see cref="JsonWriter"/></param>
    /// <param name="value">对应的值</param>
    /// <param name="serializer"><see cref="JsonSerializer"/></param>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Only string sequences are joined; any other value, including null, is written through
        // unchanged.
        var items = value as IEnumerable<string>;
        // ["A","B"] becomes "A,B"; an empty list becomes "", not [].
        serializer.Serialize(writer,
            items == null ? value
                : string.Join(",", items));
    }
    /// <summary>
    /// 按英文逗号分割属性集合
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="objectType">读取的类型</param>
    /// <param name="existingValue">值(已存在的值)</param>
    /// <param name="serializer">序列化对象，见 <see cref="JsonSerializer"/></param>
    /// <returns>属性集合(格式化后)，见 <see cref="List&lt;T&gt;"/></returns>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, 
        JsonSerializer serializer)
    {
        // " A, ,B," reads back as ["A","B"]: empty parts are dropped and the rest trimmed, while a
        // whitespace-only part stays as "". A JSON null gives an empty list, never null.
        return (serializer.Deserialize<string>(reader) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(u => u.Trim()).ToList();
    }

    /// <summary>
    ///  类型是否可转换
    /// </summary>
    /// <param name="objectType">类型</param>
    /// <returns>是否可转(true可转，false不可转)</returns>
    public override bool CanConvert(Type objectType)
    {
        // Matches only generic types whose first type argument is string and that implement
        // IEnumerable, such as List<string> and IList<string>.
        return objectType.GetTypeInfo().ImplementedInterfaces.Any(u => u == typeof(IEnumerable)) &&
               objectType.IsGenericType && objectType.GenericTypeArguments[0] == typeof(string);
    }
}
